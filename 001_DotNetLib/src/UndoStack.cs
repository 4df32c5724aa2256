namespace DotNetLib
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// Linear history with a cursor: currentCommand indexes the last executed command, -1 means
    /// nothing to undo, and entries after it are redo items.
    /// </summary>
    public class UndoStack : IDisposable
    {
        public event StackStateChangedEvent OnUndoChanged;
        public event StackStateChangedEvent OnRedoChanged;

        public UndoStack(int max_commands)
        {
            this.maxCommands = max_commands;
            this.currentCommand = -1;
            this.stackCommands = null;
            this.stackCommands = new List<IEditorCommand>(max_commands);
        }

        /// <summary>
        /// Drops any redo entries, appends the command and reports state; null commands are
        /// ignored.
        /// </summary>
        public void Add(IEditorCommand command)
        {
            if (command != null)
            {
                this.TrimCommand();
                this.currentCommand++;
                this.stackCommands.Add(command);
                // State is reported before the oldest entry is dropped at the limit, so listeners
                // see the list at max_commands + 1 entries.
                this.SendStateChanged();
                int num = this.currentCommand;
                // At the limit the oldest command is removed and the cursor moves back one,
                // keeping max_commands entries.
                if (num == this.maxCommands)
                {
                    this.currentCommand = num - 1;
                    this.stackCommands.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// The command is recorded before running, so undo and redo reports describe it while
        /// Execute has not yet finished.
        /// </summary>
        public void AddAndExecute(IEditorCommand command)
        {
            this.Add(command);
            command.Execute();
        }

        /// <summary>
        /// Removes every entry after the cursor; with cursor -1 and a non-empty list this clears
        /// the whole list.
        /// </summary>
        public void TrimCommand()
        {
            int num = this.currentCommand;
            if (num == -1)
            {
                num = this.currentCommand;
                if (num == this.stackCommands.Count - 1)
                {
                    return;
                }
            }
            int num2 = num + 1;
            int count = this.stackCommands.Count - num2;
            this.stackCommands.RemoveRange(num2, count);
        }

        public void ClearCommands()
        {
            this.currentCommand = -1;
            this.stackCommands.Clear();
            this.SendStateChanged();
        }

        /// <summary>
        /// Only undoes a command marked executed; errors, including ones thrown by Unexecute, are
        /// shown in a message box rather than passed to the caller.
        /// </summary>
        public void Undo()
        {
            bool flag;
            if (this.currentCommand < 0)
            {
                flag = false;
            }
            else
            {
                flag = true;
            }
            if (flag)
            {
                try
                {
                    var editorCommand = this.stackCommands[this.currentCommand];
                    if (!editorCommand.IsExecuted)
                    {
                        throw new Exception(string.Concat(new string[]
                        {
                            "Cannot undo: command ",
                            editorCommand.GetType().ToString(),
                            " - ",
                            editorCommand.TextDescription,
                            " is not executed!"
                        }));
                    }
                    // The cursor moves after Unexecute, so if it throws, the command stays
                    // current and executed.
                    editorCommand.Unexecute();
                    this.currentCommand--;
                    this.SendStateChanged();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, "UndoStack");
                }
            }
        }

        /// <summary>
        /// Redo only runs a command not yet marked executed; errors are shown in a message box as
        /// in Undo.
        /// </summary>
        public void Redo()
        {
            if (this.currentCommand < this.stackCommands.Count - 1)
            {
                try
                {
                    var editorCommand = this.stackCommands[this.currentCommand + 1];
                    if (editorCommand.IsExecuted)
                    {
                        throw new Exception(string.Concat(new string[]
                        {
                            "Cannot redo: command ",
                            editorCommand.GetType().ToString(),
                            " - ",
                            editorCommand.TextDescription,
                            " already executed!"
                        }));
                    }
                    editorCommand.Execute();
                    this.currentCommand++;
                    this.SendStateChanged();
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message, "UndoStack");
                }
            }
        }

        /// <summary>
        /// Raises both events: undo with the current command's description, redo with the next
        /// one's, or an empty string and false when unavailable.
        /// </summary>
        public void SendStateChanged()
        {
            int num = this.currentCommand;
            bool canUndo;
            if (num < 0)
            {
                canUndo = false;
            }
            else
            {
                canUndo = true;
            }
            string text;
            if (canUndo)
            {
                text = this.stackCommands[num].TextDescription;
                if (this.OnUndoChanged != null)
                {
                    this.OnUndoChanged(text, true);
                }
            }
            else if (this.OnUndoChanged != null)
            {
                this.OnUndoChanged("", false);
            }
            num = this.currentCommand;
            if (num < this.stackCommands.Count - 1)
            {
                text = this.stackCommands[num + 1].TextDescription;
                if (this.OnRedoChanged != null)
                {
                    this.OnRedoChanged(text, true);
                }
            }
            else if (this.OnRedoChanged != null)
            {
                this.OnRedoChanged("", false);
            }
        }

        /// <summary>
        /// Returns null when nothing is executed.
        /// </summary>
        public IEditorCommand GetCurrentCommand()
        {
            int num = this.currentCommand;
            IEditorCommand result;
            if (num == -1)
            {
                result = null;
                return result;
            }
            result = this.stackCommands[num];
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsEmpty()
        {
            return this.stackCommands.Count == 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanUndo()
        {
            bool result;
            if (this.currentCommand < 0)
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool CanRedo()
        {
            return this.currentCommand < this.stackCommands.Count - 1;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private int maxCommands;
        private int currentCommand;
        private List<IEditorCommand> stackCommands;
    }
}
