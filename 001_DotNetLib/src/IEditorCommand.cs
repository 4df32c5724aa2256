/*
 * Base class for reversible editor commands. Subclasses supply OnExecute and OnUnexecute. The
 * public Execute and Unexecute wrap them and keep an executed flag, which UndoStack checks before
 * it undoes or redoes a command.
 */
namespace DotNetLib
{
    using System;

    public abstract class IEditorCommand : IDisposable
    {
        public abstract string TextDescription { get; }

        protected abstract void OnExecute();

        protected abstract void OnUnexecute();

        /// <summary>
        /// Lets a command that has already been applied start as executed, so it can be undone at
        /// once.
        /// </summary>
        public IEditorCommand(bool is_executed)
        {
            this.isExecuted = is_executed;
        }

        public IEditorCommand()
        {
            this.isExecuted = false;
        }

        public void Execute()
        {
            this.OnExecute();
            this.isExecuted = true;
        }

        public void Unexecute()
        {
            this.OnUnexecute();
            this.isExecuted = false;
        }

        public bool IsExecuted
        {
            get
            {
                return this.isExecuted;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool isExecuted;
    }
}
