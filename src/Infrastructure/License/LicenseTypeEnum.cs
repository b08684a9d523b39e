namespace BrileBex.Infrastructure.License
{
    public enum LicenseTypeEnum
    {
        Trial,
        Licensed
    }
}
