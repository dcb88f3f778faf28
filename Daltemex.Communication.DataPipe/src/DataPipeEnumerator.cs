/*
 * Walks an array of DataPipeDataStruct values, presenting each one as a key/value pair of cell and
 * data.
 */
using System.Collections;
using System.Collections.Generic;

namespace Daltemex.Communication.DataPipe
{
    /// <summary>
    /// index starts at -1 and MoveNext advances before returning true, so element 0 is the first
    /// produced by MoveNext. Current on an empty array throws.
    /// </summary>
    public class DataPipeEnumerator : IEnumerator <KeyValuePair <DataPipeCell, string>>, IEnumerator { 
        private DataPipeDataStruct[] dataPipeStructs;
        private int index = -1;

        public DataPipeEnumerator(DataPipeDataStruct[] dataPipeValues) { 
            // The array is held by reference, so changes to it show through during enumeration.
            this.dataPipeStructs = dataPipeValues;
        }

        public KeyValuePair <DataPipeCell, string> Current { 
            get { 
                return new KeyValuePair <DataPipeCell, string>(this.dataPipeStructs[this.index].Locator, this.dataPipeStructs[this.index].Data);
            }
        }

        public void Dispose() { 
            // Once the array is released, any later MoveNext or Current call throws.
            this.dataPipeStructs = null;
        }

        object IEnumerator.Current { 
            get { 
                return new KeyValuePair <DataPipeCell, string>(this.dataPipeStructs[this.index].Locator, this.dataPipeStructs[this.index].Data);
            }
        }

        public bool MoveNext() { 
            // At the end the index stays on the last element: with three elements it moves 0, 1,
            // 2, then MoveNext returns false and Current still gives element 2.
            if (this.index < this.dataPipeStructs.Length - 1) { 
                ++this.index;
                return true;
            }
            return false;
        }

        public void Reset() { 
            this.index = -1;
        }
    }
}
