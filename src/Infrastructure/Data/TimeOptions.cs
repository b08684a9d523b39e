using System;

namespace BrileBex.Infrastructure.Data
{
    /// <summary>
    /// The delays and limits of a posting run, edited in SelectUploadDelaysDialog.
    /// </summary>
    public class TimeOptions
    {
        /// <summary>
        /// Milliseconds between two requests to groups.io.
        /// </summary>
        public int RequestDelay { get; set; } = 1000;

        /// <summary>
        /// Seconds between two posted messages.
        /// </summary>
        public Delay MessageDelay { get; set; } = new Delay { Min = 5, Max = 10 };

        /// <summary>
        /// The long pause: Min in minutes, Max a spread around it in percent.
        /// </summary>
        public Delay TimeDelay { get; set; } = new Delay { Min = 10, Max = 20 };

        /// <summary>
        /// Minutes of posting between two long pauses.
        /// </summary>
        public int PauseBwntDelay { get; set; } = 60;

        public bool IsNumberOfMessages { get; set; }

        public int NumberOfMessages { get; set; }

        public bool IsNumberOfTopics { get; set; }

        public int NumberOfTopics { get; set; }

        public bool IsEndTime { get; set; }

        public DateTime EndTime { get; set; } = DateTime.Now;

        public bool IsCreateEmptyMessages { get; set; } = true;
    }

    public class Delay
    {
        private static readonly Random random = new Random();

        public int Min { get; set; }

        public int Max { get; set; }

        /// <summary>
        /// Milliseconds drawn between Min and Max seconds.
        /// </summary>
        public int GetDelay()
        {
            lock (random)
            {
                return random.Next(Min * 1000, Math.Max(Min, Max) * 1000 + 1);
            }
        }
    }
}
