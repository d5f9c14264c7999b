/*
 * Carries a progress report: percent done, an optional byte count and a file path, with only the
 * path fixed at construction.
 */
using System;

namespace NetPublisher
{
    public class ProcessDoneEventArgs : EventArgs
    {
        /// <summary>
        /// Leaves Percents and Progress at 0 and FilePath null.
        /// </summary>
        public ProcessDoneEventArgs()
        {
            
        }

        public ProcessDoneEventArgs(double percents, string filePath)
        {
            Percents = percents;
            _filePath = filePath;
        }

        public ProcessDoneEventArgs(double percents, long progress, string filePath)
        {
            Percents = percents;
            Progress = progress;
            _filePath = filePath;
        }

        public double Percents { get; set; }
        public long Progress { get; set; }
        private readonly String _filePath;

        public String FilePath
        {
            get { return _filePath; }
        }
    }
}
