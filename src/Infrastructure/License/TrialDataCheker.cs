using BrileBex.Infrastructure.Utilities;
using System;
using System.IO;
using System.Linq;

namespace BrileBex.Infrastructure.License
{
    /// <summary>
    /// The licence state and the trial allowance of topics, files and photos. The allowance left
    /// is kept in Data\trial.txt, one number a line; a missing file starts a fresh trial, and a
    /// line that is not a number counts as nothing left.
    /// </summary>
    public class TrialDataCheker
    {
        private static TrialDataCheker instance;

        private int topicsLeft;

        private int filesLeft;

        private int photosLeft;

        private TrialDataCheker()
        {
            Load();
        }

        public static TrialDataCheker Instance => instance ?? (instance = new TrialDataCheker());

        public Action<string> LimitStateHandler { get; set; }

        public bool IsLicensed { get; private set; }

        public bool IsLimitsExceeded => topicsLeft <= 0;

        public bool IsFilesLimitExceeded => filesLeft <= 0;

        public bool IsPhotosLimitExceeded => photosLeft <= 0;

        private static string TrialFilePath => Environment.CurrentDirectory + "\\Data\\trial.txt";

        public void Load()
        {
            IsLicensed = new CustomCryptoLicense().IsValid();
            Singleton<License>.Instance.LicenseType = IsLicensed ? LicenseTypeEnum.Licensed : LicenseTypeEnum.Trial;

            string[] lines = File.Exists(TrialFilePath) ? File.ReadAllLines(TrialFilePath) : new[] { "50", "20", "20" };
            int.TryParse(lines.ElementAtOrDefault(0), out topicsLeft);
            int.TryParse(lines.ElementAtOrDefault(1), out filesLeft);
            int.TryParse(lines.ElementAtOrDefault(2), out photosLeft);
        }

        public void DecreaseTopicLeft(int count) => Decrease(ref topicsLeft, count, "The trial allowance of topics is used up.");

        public void DecreaseFilesLeft(int count) => Decrease(ref filesLeft, count, "The trial allowance of file uploads is used up.");

        public void DecreasePhotosLeft(int count) => Decrease(ref photosLeft, count, "The trial allowance of photo uploads is used up.");

        private void Decrease(ref int left, int count, string limitMessage)
        {
            if (IsLicensed)
                return;

            bool hadLeft = left > 0;
            left -= count;
            Directory.CreateDirectory(Environment.CurrentDirectory + "\\Data");
            File.WriteAllLines(TrialFilePath, new[] { topicsLeft.ToString(), filesLeft.ToString(), photosLeft.ToString() });

            if (hadLeft && left <= 0)
                LimitStateHandler?.Invoke(limitMessage);
        }
    }
}
