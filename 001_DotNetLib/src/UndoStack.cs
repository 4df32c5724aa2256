/*
 * Keeps a bounded history of editor commands with a cursor, currentCommand, at the last applied
 * one: entries up to the cursor can be undone and entries after it redone. Adding a command
 * discards everything after the cursor, and once the cap is exceeded the oldest entry is dropped.
 * Each change to the cursor or the list raises OnUndoChanged and OnRedoChanged with the
 * descriptions of the commands next in line.
 */
namespace DotNetLib
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    public class UndoStack : IDisposable
    {
        public event StackStateChangedEvent OnUndoChanged;
        public event StackStateChangedEvent OnRedoChanged;

        /// <summary>
        /// max_commands caps the list; the cursor starts at -1, meaning there is nothing to undo.
        /// </summary>
        public UndoStack(int max_commands)
        {
            this.maxCommands = max_commands;
            this.currentCommand = -1;
            this.stackCommands = new List<IEditorCommand>(max_commands);
        }

        /// <summary>
        /// Null is ignored. The redo tail is trimmed first, then the command becomes current. With
        /// a cap of 3 and three commands at cursor 2, the list briefly holds 4 at cursor 3 and
        /// listeners are notified; then index 0 is removed and the cursor returns to 2.
        /// </summary>
        public void Add(IEditorCommand command)
        {
            if (command != null)
            {
                this.TrimCommand();
                this.currentCommand++;
                this.stackCommands.Add(command);
                this.SendStateChanged();
                if (this.currentCommand == this.maxCommands)
                {
                    this.currentCommand--;
                    this.stackCommands.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// The command is recorded before it runs, so listeners hear of it while it is not yet
        /// executed; an Execute that throws leaves it in the list unexecuted.
        /// </summary>
        public void AddAndExecute(IEditorCommand command)
        {
            this.Add(command);
            command.Execute();
        }

        /// <summary>
        /// Removes every entry after the cursor and raises no events. With five entries and cursor
        /// 2, first is 3 and entries 3 and 4 go; with cursor -1 the whole list is cleared.
        /// </summary>
        public void TrimCommand()
        {
            if (this.currentCommand == -1 && this.stackCommands.Count == 0)
            {
                return;
            }
            int first = this.currentCommand + 1;
            this.stackCommands.RemoveRange(first, this.stackCommands.Count - first);
        }

        public void ClearCommands()
        {
            this.currentCommand = -1;
            this.stackCommands.Clear();
            this.SendStateChanged();
        }

        /// <summary>
        /// Only an executed command can be undone; a failure, whether from the check or from
        /// Unexecute, is shown in a message box instead of propagating.
        /// </summary>
        public void Undo()
        {
            if (this.currentCommand >= 0)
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
        /// Mirrors Undo: the entry after the cursor must not be executed yet, and the cursor
        /// advances only after Execute succeeds.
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
        /// Undo gets the current command's description and redo gets the next one's; when an action
        /// is unavailable, listeners get an empty string and false.
        /// </summary>
        public void SendStateChanged()
        {
            if (this.CanUndo())
            {
                if (this.OnUndoChanged != null)
                {
                    this.OnUndoChanged(this.stackCommands[this.currentCommand].TextDescription, true);
                }
            }
            else if (this.OnUndoChanged != null)
            {
                this.OnUndoChanged("", false);
            }
            if (this.CanRedo())
            {
                if (this.OnRedoChanged != null)
                {
                    this.OnRedoChanged(this.stackCommands[this.currentCommand + 1].TextDescription, true);
                }
            }
            else if (this.OnRedoChanged != null)
            {
                this.OnRedoChanged("", false);
            }
        }

        /// <summary>
        /// Null when nothing can be undone.
        /// </summary>
        public IEditorCommand GetCurrentCommand()
        {
            if (this.currentCommand == -1)
            {
                return null;
            }
            return this.stackCommands[this.currentCommand];
        }

        public bool IsEmpty()
        {
            return this.stackCommands.Count == 0;
        }

        private bool CanUndo()
        {
            return this.currentCommand >= 0;
        }

        private bool CanRedo()
        {
            return this.currentCommand < this.stackCommands.Count - 1;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private int maxCommands;
        /// <summary>
        /// Index of the last applied command, from -1 up to the list's count minus one.
        /// </summary>
        private int currentCommand;
        private List<IEditorCommand> stackCommands;
    }
}
