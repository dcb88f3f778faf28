/*
 * Routes data received by a DataPipe to per-cell listeners. The constructor subscribes to the
 * pipe's DataReceived event. AddListener and RemoveListener keep a Hashtable from each cell to one
 * combined delegate. Each received batch is scanned, and every value whose cell has an entry is
 * passed to that delegate. One lock guards the table for both registration and dispatch.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Daltemex.Communication.DataPipe
{
    public class DataPipeNotify
    {
        private DataPipe dataPipeClient;
        /// <summary>
        /// Keys are boxed DataPipeCell values, so lookup uses their GetHashCode and Equals and
        /// ignores HighPriority: data for T1R2C3 reaches S1R2C3 listeners.
        /// </summary>
        private System.Collections.Hashtable listenerHash = new System.Collections.Hashtable();
        private object syncRoot = new object();

        public DataPipeNotify(DataPipe dataPipeClient)
        {
            this.dataPipeClient = dataPipeClient;
            this.dataPipeClient.DataReceived += new EventHandler<DPClientReceiveEventArgs>(dataPipeClient_DataReceived);
        }

        public DataPipe DataPipeClient
        {
            get
            {
                return this.dataPipeClient;
            }
        }

        void dataPipeClient_DataReceived(object Sender, DPClientReceiveEventArgs e)
        {
            // Handlers run while the lock is held, so AddListener or RemoveListener calls from
            // other threads wait until dispatch ends.
            lock (this.syncRoot)
            {
                foreach (DataPipeDataStruct d in e.ReceivedData)
                {
                    if (this.listenerHash.ContainsKey(d.Locator))
                    {
                        ((EventHandler<DataPipeCellEventArgs>)this.listenerHash[d.Locator])(Sender, new DataPipeCellEventArgs(d.Locator, d.Data));
                    }
                }
            }
        }

        public void AddListener(DataPipeCell locator, IDataPipeLinkable dataPipeLinkable)
        {
            lock (this.syncRoot)
            {
                if (this.listenerHash.ContainsKey(locator))
                {
                    // Adding the same linkable twice makes it run twice per update.
                    this.listenerHash[locator] = (EventHandler<DataPipeCellEventArgs>)Delegate.Combine((EventHandler<DataPipeCellEventArgs>)this.listenerHash[locator], new EventHandler<DataPipeCellEventArgs>(dataPipeLinkable.DataUpdate));
                }
                else
                {
                    this.listenerHash[locator] = new EventHandler<DataPipeCellEventArgs>(dataPipeLinkable.DataUpdate);
                }
            }
        }

        public void RemoveListener(DataPipeCell locator, IDataPipeLinkable dataPipeLinkable)
        {
            lock (this.syncRoot)
            {
                if (this.listenerHash.ContainsKey(locator))
                {
                    // Delegate.Remove drops the last matching entry; once none remain, the key is
                    // deleted so dispatch skips the cell.
                    EventHandler<DataPipeCellEventArgs> handler = (EventHandler<DataPipeCellEventArgs>)Delegate.Remove((EventHandler<DataPipeCellEventArgs>)this.listenerHash[locator], new EventHandler<DataPipeCellEventArgs>(dataPipeLinkable.DataUpdate));
                    if (handler == null)
                    {
                        this.listenerHash.Remove(locator);
                    }
                    else
                    {
                        this.listenerHash[locator] = handler;
                    }
                }
            }
        }
    }
}
