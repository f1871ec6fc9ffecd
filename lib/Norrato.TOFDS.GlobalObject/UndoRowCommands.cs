using System;

namespace Norrato.TOFDS.GlobalObject.Resource
{
    /// <summary>Rows TopCopyIndex..BottomCopyIndex were copied and inserted at InsertionIndex.</summary>
    public class InsertRowUndo : IUndoRedoCommand
    {
        public int TopCopyIndex;
        public int BottomCopyIndex;
        public int InsertionIndex;

        public InsertRowUndo(int topCopyIndex, int bottomCopyIndex, int insertionIndex)
        {
            TopCopyIndex = topCopyIndex;
            BottomCopyIndex = bottomCopyIndex;
            InsertionIndex = insertionIndex;
        }
    }

    /// <summary>A block of rows was deleted from FromIndex; OldValues holds them (an object[]).</summary>
    public class DeleteRowUndo : IUndoRedoCommand
    {
        public int FromIndex;
        public object OldValues;

        public DeleteRowUndo(int fromIndex, object oldValues)
        {
            FromIndex = fromIndex;
            OldValues = oldValues;
        }
    }

    /// <summary>
    /// Rows were pasted over the rows from RowIndex (from the value ValueIndex on): UndoValues
    /// are the rows before, RedoValues the rows pasted.
    /// </summary>
    public class PasteRowUndo : IUndoRedoCommand
    {
        public string[] UndoValues;
        public string[] RedoValues;
        public int RowIndex;
        public int ValueIndex;

        public PasteRowUndo(string[] undoValues, string[] redoValues, int rowIndex, int valueIndex)
        {
            UndoValues = undoValues;
            RedoValues = redoValues;
            RowIndex = rowIndex;
            ValueIndex = valueIndex;
        }
    }

    /// <summary>A cell's place in a grid, kept to restore the selection after a rebuild.</summary>
    [Serializable]
    public class CutCell
    {
        public int Row;
        public int Column;

        public CutCell(int row, int column)
        {
            Row = row;
            Column = column;
        }
    }
}
