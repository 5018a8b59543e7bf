/*
 * Extends Task only to carry a Transformation, so code holding the task can also find the
 * transformation it works for. Every constructor forwards its arguments unchanged to the matching
 * Task constructor. As with any constructed Task, it does not run until Start is called.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class TfTask : Task
    {
        #region Properties

        /// <summary>
        /// Set after construction; it stays null until assigned, and Task itself never reads it.
        /// </summary>
        public DTO.Transformation Transformation { get; set; }

        #endregion
        #region Constructors

        public TfTask(Action action) : base(action)
        {
        }

        public TfTask(Action action, CancellationToken cancellationToken) : base(action, cancellationToken)
        {
        }

        public TfTask(Action action, TaskCreationOptions creationOptions) : base(action, creationOptions)
        {
        }

        public TfTask(Action action, CancellationToken cancellationToken, TaskCreationOptions creationOptions) : base(action, cancellationToken, creationOptions)
        {
        }

        public TfTask(Action<object> action, object state) : base(action, state)
        {
        }

        public TfTask(Action<object> action, object state, CancellationToken cancellationToken) : base(action, state, cancellationToken)
        {
        }

        public TfTask(Action<object> action, object state, TaskCreationOptions creationOptions) : base(action, state, creationOptions)
        {
        }

        public TfTask(Action<object> action, object state, CancellationToken cancellationToken, TaskCreationOptions creationOptions) : base(action, state, cancellationToken, creationOptions)
        {
        }

        #endregion
    }
}
