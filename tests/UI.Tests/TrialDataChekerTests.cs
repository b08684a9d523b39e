using BrileBex.Infrastructure.License;
using BrileBex.Infrastructure.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace UI.Tests
{
    public class TrialDataChekerTests
    {
        private static readonly string DataFolder = Environment.CurrentDirectory + "\\Data";

        internal static TrialDataCheker LoadTrial(string allowances)
        {
            Directory.CreateDirectory(DataFolder);
            File.Delete(new CustomCryptoLicense().LicenseFilePath);
            if (allowances == null)
                File.Delete(DataFolder + "\\trial.txt");
            else
                File.WriteAllText(DataFolder + "\\trial.txt", allowances);
            var trial = TrialDataCheker.Instance;
            trial.LimitStateHandler = null;
            trial.Load();
            return trial;
        }

        [Fact]
        public void AllowancesCountDownSurviveReloadAndLimitAtZero()
        {
            var trial = LoadTrial("2\n2\n2");
            trial.DecreaseTopicLeft(1);
            trial.DecreaseFilesLeft(1);
            trial.DecreasePhotosLeft(1);
            trial.Load();
            Assert.False(trial.IsLimitsExceeded || trial.IsFilesLimitExceeded || trial.IsPhotosLimitExceeded);

            trial.DecreaseTopicLeft(1);
            trial.DecreaseFilesLeft(1);
            trial.DecreasePhotosLeft(1);
            trial.Load();
            Assert.True(trial.IsLimitsExceeded && trial.IsFilesLimitExceeded && trial.IsPhotosLimitExceeded);
        }

        [Fact]
        public void MissingFileStartsFreshTrialAndBrokenFileGrantsNothing()
        {
            var trial = LoadTrial(null);
            Assert.False(trial.IsLimitsExceeded || trial.IsFilesLimitExceeded || trial.IsPhotosLimitExceeded);

            trial = LoadTrial("lots\n\n");
            Assert.True(trial.IsLimitsExceeded && trial.IsFilesLimitExceeded && trial.IsPhotosLimitExceeded);
        }

        [Fact]
        public void LimitMessageReachesHandlerOnceWhenAllowanceRunsOut()
        {
            var trial = LoadTrial("5\n1\n5");
            var messages = new List<string>();
            trial.LimitStateHandler = messages.Add;

            trial.DecreasePhotosLeft(1);
            Assert.Empty(messages);
            trial.DecreaseFilesLeft(1);
            trial.DecreaseFilesLeft(1);
            Assert.Single(messages);
            Assert.Contains("file", messages[0]);
        }

        [Fact]
        public void EnteredLicenceCodeIsRefusedAndTrialStays()
        {
            var trial = LoadTrial("1\n1\n1");
            var license = new CustomCryptoLicense();
            File.WriteAllText(license.LicenseFilePath, "ABCD-1234-EFGH-5678");
            Singleton<License>.Instance.LicenseType = LicenseTypeEnum.Licensed;

            Assert.False(license.IsValid());
            trial.Load();
            Assert.False(trial.IsLicensed);
            Assert.Equal(LicenseTypeEnum.Trial, Singleton<License>.Instance.LicenseType);
            trial.DecreaseTopicLeft(1);
            Assert.True(trial.IsLimitsExceeded);
            File.Delete(license.LicenseFilePath);
        }
    }
}
