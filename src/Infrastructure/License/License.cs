namespace BrileBex.Infrastructure.License
{
    /// <summary>
    /// The licence state of this copy, reached through Singleton&lt;License&gt;.
    /// </summary>
    public class License
    {
        public LicenseTypeEnum LicenseType { get; set; } = LicenseTypeEnum.Trial;
    }
}
