using System;
using System.Collections.Generic;
using Norrato.TOFDS.GlobalObject.Resource;

namespace Norrato.TOFDS.UserInterface
{
    /// <summary>
    /// One user action as it can be undone: the commands it made, the selection and clipboard
    /// around it, and the hint shown on the undo and redo buttons.
    /// </summary>
    public class UndoRedoEvent
    {
        public string ComponentTypePage;
        public string Hint;
        public List<IUndoRedoCommand> Commands = new List<IUndoRedoCommand>();
        public object Selection;
        public object ClipboardData;

        public UndoRedoEvent(string componentTypePage, string hint)
        {
            ComponentTypePage = componentTypePage;
            Hint = hint;
        }
    }

    /// <summary>
    /// The application's undo history: undone events move to the redo history, and a new event
    /// clears the redo history.
    /// </summary>
    public class UndoRedo
    {
        private static readonly UndoRedo m_instance = new UndoRedo();
        private readonly Stack<UndoRedoEvent> m_undo = new Stack<UndoRedoEvent>();
        private readonly Stack<UndoRedoEvent> m_redo = new Stack<UndoRedoEvent>();

        public static UndoRedo Instance
        {
            get { return m_instance; }
        }

        /// <summary>Raised when what can be undone or redone changes.</summary>
        public event EventHandler UndoRedoChanged;

        public bool CanUndo { get { return m_undo.Count > 0; } }
        public bool CanRedo { get { return m_redo.Count > 0; } }
        public string UndoHint { get { return CanUndo ? m_undo.Peek().Hint : string.Empty; } }
        public string RedoHint { get { return CanRedo ? m_redo.Peek().Hint : string.Empty; } }

        /// <summary>Records a new action.</summary>
        public void SaveState(UndoRedoEvent urEvent)
        {
            m_undo.Push(urEvent);
            m_redo.Clear();
            OnChanged();
        }

        /// <summary>The action to undo now; it moves to the redo history. Null when none.</summary>
        public UndoRedoEvent Undo()
        {
            if (!CanUndo)
                return null;
            UndoRedoEvent e = m_undo.Pop();
            m_redo.Push(e);
            OnChanged();
            return e;
        }

        /// <summary>The action to redo now; it moves back to the undo history. Null when none.</summary>
        public UndoRedoEvent Redo()
        {
            if (!CanRedo)
                return null;
            UndoRedoEvent e = m_redo.Pop();
            m_undo.Push(e);
            OnChanged();
            return e;
        }

        public void Clear()
        {
            m_undo.Clear();
            m_redo.Clear();
            OnChanged();
        }

        private void OnChanged()
        {
            if (UndoRedoChanged != null)
                UndoRedoChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>An undo or redo a control could not apply itself.</summary>
    public class UndoRedoEventArgs : EventArgs
    {
        public UndoRedoEvent UndoRedoEvent;
        public bool IsUndo;

        public UndoRedoEventArgs(UndoRedoEvent urEvent, bool bUndo)
        {
            UndoRedoEvent = urEvent;
            IsUndo = bUndo;
        }

        /// <summary>True for an undo.</summary>
        public bool UndoMode { get { return IsUndo; } }

        /// <summary>True for a redo.</summary>
        public bool RedoMode { get { return !IsUndo; } }
    }

    public delegate void UndoRedoEventHandler(object sender, UndoRedoEventArgs e);

    /// <summary>A command of an undo event the grid leaves to its owner.</summary>
    public class UnhandledUndoRedoCommandEventArgs : EventArgs
    {
        public IUndoRedoCommand Command;
        public UndoRedoEvent UndoRedoEvent;

        public UnhandledUndoRedoCommandEventArgs(IUndoRedoCommand command, UndoRedoEvent urEvent)
        {
            Command = command;
            UndoRedoEvent = urEvent;
        }
    }

    public delegate void UnhandledUndoRedoCommandEventHandler(object sender, UnhandledUndoRedoCommandEventArgs e);
}
