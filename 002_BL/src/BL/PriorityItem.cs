/*
 * Bundles a job, one of its transformations and the state needed to run it: a start time, running
 * and removal flags, the Task doing the work and its own cancellation source. Disposing the item
 * releases that cancellation source.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BL
{
    internal class PriorityItem : IDisposable
    {
        internal readonly DTO.Job Job;
        internal readonly DTO.Transformation Transformation;
        /// <summary>
        /// Each item owns its own cancellation source, so cancelling one item does not cancel the
        /// others.
        /// </summary>
        internal readonly CancellationTokenSource CancellationTokenSource = new CancellationTokenSource();
        internal DateTime? StartTime;
        internal bool IsRunning;
        internal bool ToBeRemoved;
        internal Task Task;

        internal PriorityItem(DTO.Job job, DTO.Transformation transformation, DateTime? startTime, bool isRunning, bool toBeRemoved)
        {
            Job = job;
            Transformation = transformation;
            StartTime = startTime;
            IsRunning = isRunning;
            ToBeRemoved = toBeRemoved;
            return;
        }

        /// <summary>
        /// Only the cancellation source is released. Task is not awaited or disposed here.
        /// </summary>
        public void Dispose()
        {
            if (CancellationTokenSource != null)
                CancellationTokenSource.Dispose();
        }
    }
}
