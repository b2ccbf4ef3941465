namespace SolmeRen.Core.Tools
{
    /// <summary>
    /// Progress of a conversion, 0 to 100 (-1 on failure), reported through ProcessUpdatedEvent
    /// </summary>
    internal class ProcessUpdater
    {
        public delegate void ProcessUpdatedHandler(int process);

        public event ProcessUpdatedHandler ProcessUpdatedEvent;

        private double _process;

        public void OnProcessUpdatedEvent(int process)
        {
            _process = process;
            var handler = ProcessUpdatedEvent;
            if (handler != null)
                handler(process);
        }

        public void AddStep(double step)
        {
            _process += step;
            var handler = ProcessUpdatedEvent;
            if (handler != null)
                handler((int) _process);
        }

        /// <summary>
        /// The step that brings the current progress to upTo (0.9 is 90) in count steps
        /// </summary>
        public double GetStepPercentage(int count, double upTo)
        {
            return (upTo * 100 - _process) / count;
        }
    }
}
