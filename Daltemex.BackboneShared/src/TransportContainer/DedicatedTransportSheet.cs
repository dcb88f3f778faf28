/*
 * Carries a sheet of cells for the transport stream: class id, source rid, error message, guid, a
 * range flag and range text, then an Int32 cell count. Each cell follows as its Cell string,
 * IdType, Value string and StateChange as an Int32. Read and Write walk that layout in the same
 * order. Write derives the count from the list, while Read relies on the count it decodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Daltemex.BackboneShared.TransportContainer
{
    public class DedicatedTransportSheet : IDedicatedTransportDataType
    {
        private int _CellCount;        

        private List<TelvidorCellItem> _Cells;

        private string _ClassId;        
        private string _ErrorMessage;
        private string _Guid;

        private bool _IsRange;
        private string _Range;

        private string _SourceRid;        
        
        public int CellCount
        {
            get { return _CellCount; }
            set { _CellCount = value; }
        }

        public List<TelvidorCellItem> Cells
        {
            get { return _Cells; }
            set { _Cells = value; }
        }

        public string ClassId 
        {
            get { return _ClassId; }
            set { _ClassId = value; }
        }
        
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }

        public string Guid
        {
            get { return _Guid; }
            set { _Guid = value; }
        }        

        public bool IsRange
        {
            get { return _IsRange; }
            set { _IsRange = value; }
        }

        public string Range
        {
            get { return _Range; }
            set { _Range = value; }
        }        

        public string SourceRid
        {
            get { return _SourceRid; }
            set { _SourceRid = value; }
        }

        /// <summary>
        /// _CellCount stays at 0 until Read or Write sets it.
        /// </summary>
        public DedicatedTransportSheet()
        {
            _ClassId = string.Empty;            
            _SourceRid = string.Empty;
            _ErrorMessage = string.Empty;
            _Cells = new List<TelvidorCellItem>();
            _Guid = string.Empty;      
            _Range = string.Empty;
        }

        public void Read(BinaryReader binaryReader)
        {
            if (binaryReader != null)
            {
                _ClassId = binaryReader.ReadString();

                _SourceRid = binaryReader.ReadString();                
                _ErrorMessage = binaryReader.ReadString();
                _Guid = binaryReader.ReadString();
                
                _IsRange = binaryReader.ReadBoolean();
                _Range = binaryReader.ReadString();

                // CellCount holds the number decoded, which may differ from Cells.Count when the
                // list already held cells.
                _CellCount = binaryReader.ReadInt32();

                // An existing list is kept and new cells are appended, so reading into a used
                // instance adds to its cells.
                if (_Cells == null)
                {
                    _Cells = new List<TelvidorCellItem>();
                }

                for (int i = 0; i < _CellCount; i++)
                {
                    // Initializer order is the read order: Cell, IdType, Value, StateChange. The
                    // Int32 is cast to TelvidorCellChangeState without checking that the value is
                    // defined.
                    TelvidorCellItem cell = new TelvidorCellItem()
                    {
                        Cell = binaryReader.ReadString(),
                        IdType = binaryReader.ReadInt32(),
                        Value = binaryReader.ReadString(),                       
                        StateChange = (TelvidorCellChangeState)binaryReader.ReadInt32()
                    };

                    _Cells.Add(cell);
                }
            }
        }

        public void Write(BinaryWriter binaryWriter)
        {
            if (binaryWriter != null)
            {
                binaryWriter.Write(Helpers.EnsureNotNull(_ClassId));                               
                
                binaryWriter.Write(Helpers.EnsureNotNull(_SourceRid));                
                binaryWriter.Write(Helpers.EnsureNotNull(_ErrorMessage));
                binaryWriter.Write(Helpers.EnsureNotNull(_Guid));
                
                binaryWriter.Write(_IsRange);
                binaryWriter.Write(Helpers.EnsureNotNull(_Range));

                // A null list is replaced by an empty one so the count and loop below can run; the
                // instance keeps the new list.
                if (_Cells == null)
                {
                    _Cells = new List<TelvidorCellItem>();
                }
                
                // The count is taken from the list, so a stale CellCount is never written. For
                // example, with three cells and CellCount 5, the value 3 goes out and CellCount
                // becomes 3.
                _CellCount = _Cells.Count;
                binaryWriter.Write(_CellCount);

                foreach (TelvidorCellItem cell in _Cells)
                {
                    // Cell is written without EnsureNotNull, so every cell needs a non-null Cell
                    // string, while a null Value goes out empty.
                    binaryWriter.Write(cell.Cell);
                    binaryWriter.Write(cell.IdType);
                    binaryWriter.Write(Helpers.EnsureNotNull(cell.Value));                    
                    binaryWriter.Write((int)cell.StateChange);
                }
            }
        }
    }
}
