using System;

namespace BrileBex.Infrastructure.License
{
    public class TrialDataCheker
    {
        private static TrialDataCheker instance;

        public static TrialDataCheker Instance => instance ?? (instance = new TrialDataCheker());

        public Action<string> LimitStateHandler { get; set; }

        public bool IsLicensed { get; private set; }

        public bool IsLimitsExceeded => throw new NotImplementedException();

        public bool IsFilesLimitExceeded => throw new NotImplementedException();

        public bool IsPhotosLimitExceeded => throw new NotImplementedException();

        public void Load() => throw new NotImplementedException();

        public void DecreaseTopicLeft(int count) => throw new NotImplementedException();

        public void DecreaseFilesLeft(int count) => throw new NotImplementedException();

        public void DecreasePhotosLeft(int count) => throw new NotImplementedException();
    }
}
