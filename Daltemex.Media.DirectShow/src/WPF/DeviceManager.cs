/*
 * Shares DirectShow players among requesting owners, one player per device index, kept in a static
 * array that all manager subclasses use. A request first tries to reuse the open player at its
 * index: the previous current owner is told it lost the device, the requester moves to the front
 * of that slot's owner list, and the graph may be run again; otherwise the subclass builds a new
 * player. When RemoveRequester empties a slot, the graph may be stopped and a timer starts, and if
 * the slot is still empty when it fires, the player is closed and disposed. Owners are held by
 * weak references, so collected owners drop out on the next scan.
 */
using DirectShowLib;
using Daltemex.Configuration;
using Daltemex.Media.DirectShow.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace Daltemex.Media.DirectShow.WPF
{
    public abstract class DeviceManager
    {
        /// <summary>
        /// Per-index slot state: the player, its owners, and a timer that starts disabled with the
        /// configured dispose delay as its interval.
        /// </summary>
        private sealed class PlayerOwnership
        {
            private DispatcherTimer _Timer = new DispatcherTimer(DispatcherPriority.Render)
            { Interval = _DisposeDelay, IsEnabled = false };

            private OwnerCollection _Requesters = new OwnerCollection();

            public OwnerCollection Requesters
            {
                get
                {
                    return _Requesters;
                }
            }

            public DirectShowPlayer Player
            {
                get;set;
            }

            public DispatcherTimer Timer
            {
                get { return _Timer; }
            }
        }

        /// <summary>
        /// Ordered list of weakly held owners; index 0 is the current owner, which is the most
        /// recently added one still alive.
        /// </summary>
        private sealed class OwnerCollection
        {
            private List<WeakReference> _Requesters = new List<WeakReference>();

            /// <summary>
            /// Prunes dead references first, so owners that were garbage collected do not keep the
            /// slot alive.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    Clean();
                    return _Requesters.Count == 0;
                }
            }

            public IDeviceOwner Current
            {
                get
                {
                    // Drops dead entries from the front until a live owner is found; returns null
                    // once the list is empty.
                    while(_Requesters.Count > 0)
                    {
                        IDeviceOwner owner = _Requesters[0].Target as IDeviceOwner;

                        if(owner == null)
                        {
                            _Requesters.RemoveAt(0);
                        }
                        else
                        {
                            return owner;
                        }
                    }

                    return null;
                }
            }

            /// <summary>
            /// Moves the requester to the front and prunes dead entries on the way. Example: with
            /// [A, B, C], Add(C) removes C at index 2 and inserts it first, giving [C, A, B];
            /// Add(A) on [A, B] leaves the list unchanged.
            /// </summary>
            public void Add(IDeviceOwner requester)
            {
                if(requester == null) throw new ArgumentNullException("requester");

                bool found = false;
                for(int i = 0; i < _Requesters.Count; i++)
                {
                    IDeviceOwner owner = _Requesters[i].Target as IDeviceOwner;

                    if(owner == null)
                    {
                        _Requesters.RemoveAt(i);
                        // Steps back so the entry that shifted into this position is still
                        // checked.
                        i--;
                    }
                    else if(owner == requester)
                    {
                        if(i == 0)
                        {
                            found = true;
                        }
                        else
                        {
                            _Requesters.RemoveAt(i);
                        }
                    }
                }

                if(!found)
                {
                    _Requesters.Insert(0, new WeakReference(requester));
                }
            }

            /// <summary>
            /// Returns true when the requester was present; dead entries met during the scan are
            /// removed as well.
            /// </summary>
            public bool Remove(IDeviceOwner requester)
            {
                if(requester == null) throw new ArgumentNullException("requester");

                bool found = false;
                for(int i = 0; i < _Requesters.Count; i++)
                {
                    IDeviceOwner owner = _Requesters[i].Target as IDeviceOwner;

                    if(owner == null)
                    {
                        _Requesters.RemoveAt(i);
                        i--;
                    }
                    else if(owner == requester)
                    {
                        found = true;
                        _Requesters.RemoveAt(i);
                    }
                }

                return found;
            }

            public void Clean()
            {
                // Collects dead references into an array before removing them, because a List
                // cannot be changed while LINQ is enumerating it.
                WeakReference[] deadReferences = _Requesters
                    .Where(i => i != null && i.Target as IDeviceOwner == null)
                    .ToArray();

                foreach(WeakReference reference in deadReferences)
                {
                    _Requesters.Remove(reference);
                }
            }
        }

        private const int MinDelay = 0;
        /// <summary>
        /// Bounds, in minutes, for the configured cleanup delay.
        /// </summary>
        private const int MaxDelay = 30240;

        private static readonly TimeSpan _DisposeDelay;

        /// <summary>
        /// Static, so every DeviceManager subclass shares the same slot for a given index.
        /// </summary>
        private static PlayerOwnership[] _Players;
        private static bool PausePlayGraph;

        static DeviceManager()
        {
            // When true, a slot's filter graph is stopped once its last owner leaves and run again
            // when the player is reused.
            PausePlayGraph = ConfigurationManager.ApplicationConfig.GetValue<bool>("PausePlayCaptureGraph", true);

            int delay = ConfigurationManager.ApplicationConfig.GetValue<int>("Video Capture Cleanup Delay", MaxDelay);
            // Out-of-range settings are clamped before conversion to minutes: -5 becomes 0 and
            // 40000 becomes 30240.
            delay = EnsureValidDelay(delay);
            _DisposeDelay = TimeSpan.FromMinutes(delay);
        }

        internal DeviceManager()
        {
        }

        private static int
        EnsureValidDelay(int delay)
        {
            if(delay < MinDelay)
            {
                delay = MinDelay;
            }
            else if(delay > MaxDelay)
            {
                delay = MaxDelay;
            }

            return delay;
        }

        protected abstract DirectShowPlayer
        GetPlayer(int index);

        protected T GetVideoCapturePlayer<T>(int index, IDeviceOwner requester)
            where T : DirectShowPlayer
        {
            if(requester == null) throw new ArgumentNullException("requester");
            if(index < 0) throw new ArgumentException("Index must be greater than or equal to 0.");

            T player;
            // A reused graph may have been stopped by RemoveRequester, so it is run again; errors
            // from Run are ignored and the existing player is still returned.
            if(TryGetExistingPlayer(index, requester, out player))
            {
                if (PausePlayGraph)
                {
                    try
                    {
                        if (player.FilterGraph != null)
                            player.FilterGraph.Run();
                    }
                    catch (Exception)
                    {
                    }
                }

                return player;
            }


            // No open player exists at this index, so the subclass creates one and a new ownership
            // slot replaces whatever was stored there.
            return BuildNewPlayer<T>(index, requester);
        }

        private bool TryGetExistingPlayer<T>(int index, IDeviceOwner requester, out T player)
            where T : DirectShowPlayer
        {
            if(_Players != null && index < _Players.Length)
            {
                var ownership = _Players[index];

                if(ownership != null)
                {
                    // Stopping the timer cancels any pending delayed shutdown, since the slot is
                    // about to have an owner again.
                    ownership.Timer.Stop();
                    var existingPlayer = ownership.Player;

                    // A player closed by the delayed shutdown stays in its slot; skipping it here
                    // leads to a new player being built.
                    if(existingPlayer != null && !existingPlayer.IsClosed)
                    {
                        var oldOwner = ownership.Requesters.Current;

                        // Only a different current owner is told it lost the device; a requester
                        // asking again keeps it without a notification.
                        if(oldOwner != requester)
                        {
                            if (oldOwner != null)
                            {
                                oldOwner.DeviceLost(existingPlayer);
                            }
                        }

                        ownership.Requesters.Add(requester);

                        // If the stored player is not of the requested type, it is closed and
                        // replaced, and the replacement is stored back in the slot.
                        player = EnsureProperPlayerType<T>(index, existingPlayer);
                        ownership.Player = player;

                        return true;
                    }
                }
            }

            player = null;
            return false;
        }
        private T BuildNewPlayer<T>(int index, IDeviceOwner requester)
            where T : DirectShowPlayer
        {
            // The cast yields null when the subclass builds another player type, which is reported
            // as an exception.
            var player = GetPlayer(index) as T;

            if (player == null)
            {
              throw new InvalidOperationException("Unable to create correct player.");
            }

            // The array must be large enough before SetupOwnership writes to slot index.
            EnsurePlayersCapacity(index);
            SetupOwnership(index, requester, player);

            return player;
        }

        private T EnsureProperPlayerType<T>(int index, DirectShowPlayer currentPlayer)
            where T : DirectShowPlayer
        {
            var player = currentPlayer as T;

            if (player == null)
            {
                currentPlayer.Close();
                currentPlayer.Dispose();

                var newPlayer = GetPlayer(index) as T;
                if (newPlayer == null)
                {
                    throw new InvalidOperationException("Unable to create correct player.");
                }

                return newPlayer;
            }

            return player;
        }

        /// <summary>
        /// Grows to exactly index + 1 slots and copies the existing ones across. Example: length 2
        /// and index 4 give a length-5 array whose slots 2 to 4 are null.
        /// </summary>
        private static void EnsurePlayersCapacity(int index)
        {
            if (_Players == null || index >= _Players.Length)
            {
                var oldPlayers = _Players;
                _Players = new PlayerOwnership[index + 1];

                if (oldPlayers != null)
                {
                    oldPlayers.CopyTo(_Players, 0);
                }
            }
        }

        private void SetupOwnership<T>(int index, IDeviceOwner requester, T player)
            where T : DirectShowPlayer
        {
            var ownership = new PlayerOwnership()
            { Player = player };

            ownership.Timer.Tag = index;
            // The handler captures index and stops the timer so it fires once per Start; the
            // player is disposed only if no owner has returned in the meantime.
            ownership.Timer.Tick += (s, e) =>
            {
                var timer = s as DispatcherTimer;
                timer.Stop();

                ShutdownPlayerIfEmpty(index);
            };

            ownership.Requesters.Add(requester);

            _Players[index] = ownership;
        }

        /// <summary>
        /// Removes the requester from the first slot that holds it and stops there. An emptied slot
        /// has its graph stopped if configured and its delayed-shutdown timer started; otherwise
        /// the next live owner in line is told it now holds the player.
        /// </summary>
        protected void RemoveRequester(IDeviceOwner requester)
        {
            if (_Players != null)
            {
                for (int i = 0; i < _Players.Length; i++)
                {
                    var ownership = _Players[i];

                    if (ownership != null)
                    {
                        if (ownership.Requesters.Remove(requester))
                        {
                            var player = ownership.Player;
                            if (ownership.Requesters.IsEmpty)
                            {
                                if (PausePlayGraph && player != null && player.FilterGraph != null)
                                {
                                    try
                                    {
                                        player.FilterGraph.Stop();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }


                                ownership.Timer.Start();
                            }
                            else
                            {
                                var newOwner = ownership.Requesters.Current;
                                if (newOwner != null && player != null)
                                {
                                    newOwner.DeviceReaquired(player);
                                }
                            }

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes and disposes the slot's player when no live owner remains and returns true. The
        /// slot keeps the closed player, which TryGetExistingPlayer detects through IsClosed.
        /// </summary>
        public bool ShutdownPlayerIfEmpty(int index)
        {
            var ownership = _Players[index];
            if (ownership != null)
            {
                if (ownership.Requesters.IsEmpty)
                {
                    var player = ownership.Player;

                    if (player != null)
                    {
                        player.Close();
                        player.Dispose();

                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tears down every slot at once: timers are disabled so no delayed shutdown runs
        /// afterwards, each current owner is told it lost the device, players are closed and
        /// disposed, and the array is cleared so later requests build new players.
        /// </summary>
        public static void Shutdown()
        {
            if (_Players != null)
            {
                foreach (var ownership in _Players)
                {
                    if (ownership != null)
                    {
                        ownership.Timer.IsEnabled = false;

                        var player = ownership.Player;
                        if (player != null)
                        {
                            var owner = ownership.Requesters.Current;
                            if (owner != null)
                            {
                                owner.DeviceLost(ownership.Player);
                            }

                            player.Close();
                            player.Dispose();
                        }
                    }
                }

                _Players = null;
            }
        }
    }
}
