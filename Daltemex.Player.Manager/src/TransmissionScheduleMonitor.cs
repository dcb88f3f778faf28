/*
 * Keeps each player's transmission schedule in step with the schedule data item that its
 * configuration points to. Players are registered when the monitor is created and whenever they
 * join the collection. Each configured path is resolved on the data server, at once if the pointer
 * is already valid, or later through a pointer-resolved event. Resolved items are cached by path
 * and watched. A value change re-parses the schedule text and assigns it to every player whose
 * configured path matches without regard to case, and a deletion removes the cache entry and
 * clears those players' schedules. Shutdown detaches these handlers and empties the cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Daltemex.Configuration;
using Daltemex.Data;
using Daltemex.PlayerView.Common;

namespace Daltemex.Player.Manager
{
    public class TransmissionScheduleMonitor
    {
        private BackboneConnection _dataServer;
        /// <summary>
        /// Static, so every monitor instance reads and writes the same cache.
        /// </summary>
        private static Dictionary<string, BackboneDataItem> _transmissionSchedules = new Dictionary<string, BackboneDataItem>();
        private System.Collections.ObjectModel.ObservableCollection<PlayerFolder> _players;

        [ContractVerification(false)]
        public TransmissionScheduleMonitor(BackboneConnection dataServer, System.Collections.ObjectModel.ObservableCollection<PlayerFolder> players)
        {
            _players = players;
            _dataServer = dataServer;
            _players.CollectionChanged += Players_CollectionChanged;

            // Players already present raise no Add event, so they are registered here.
            foreach (var player in _players)
                RegisterPlayer(player);

        }

        public void Shutdown()
        {
            _players.CollectionChanged -= Players_CollectionChanged;

            foreach (var backboneDataItem in _transmissionSchedules.Values)
            {
                backboneDataItem.ValueChanged -= TransmissionSchedule_ValueChanged;
                backboneDataItem.PropertyChanged -= TransmissionScheduleDataItem_PropertyChanged;
            }

            foreach (var player in _players)
            {
                if (player.ConfigDataItem != null)
                    player.ConfigurationChanged -= PlayerConfiguration_ValueChanged;
            }

            _transmissionSchedules.Clear();
        }

        [ContractVerification(false)]
        private void BuildPendingTransmissionData(string path, BackboneDataItem backboneDataItem)
        {
            if (backboneDataItem == null)
                return;

            // A path already cached keeps its first item and handlers, so no item is subscribed
            // twice. Players are notified either way.
            if (!_transmissionSchedules.ContainsKey(path))
            {
                _transmissionSchedules.Add(path, backboneDataItem);
                backboneDataItem.ValueChanged += TransmissionSchedule_ValueChanged;
                backboneDataItem.PropertyChanged += TransmissionScheduleDataItem_PropertyChanged;
            }
        
            NotifyTransmissionScheduleBindings(path, backboneDataItem);
        }
        
        private void TransmissionScheduleDataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            BackboneData backboneData = sender as BackboneData;
            if (backboneData != null)
            {
                // Only an IsDeleted change acts. The cache key and the player match both use the
                // item's own full path.
                if (string.Compare(e.PropertyName, "IsDeleted", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string path = backboneData.Pointer.FullPath;
                    if (_transmissionSchedules.ContainsKey(path))
                        _transmissionSchedules.Remove(path);

                    foreach (PlayerFolder player in _players)
                    {
                        if (player.Config != null)
                        {
                            if (string.Compare(player.Config.TransmissionSchedulePath, path, StringComparison.OrdinalIgnoreCase) == 0)
                                player.TransmissionSchedule = null;
                        }
                    }

                }
            }
        }

        private void NotifyTransmissionScheduleBindings(string path, BackboneData item)
        {
            // Nothing happens for an empty path, a null item or an empty value.
            if (!string.IsNullOrEmpty(path) && item != null && !string.IsNullOrEmpty((string)item.Value))
            {
                string value = item.Value as string;
                try
                {
                    // One schedule object is parsed and the same instance is given to each
                    // matching player. If parsing throws, no player is changed.
                    TransmissionSchedule transmissionSchedule = TransmissionScheduleFactory.Create(value);

                    foreach (PlayerFolder player in _players)
                    {
                        if (player.Config != null)
                        {
                            if (string.Compare(player.Config.TransmissionSchedulePath, path, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                player.TransmissionSchedule = transmissionSchedule;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
            }
        }

        private static bool TransmissionAreEqual(TransmissionSchedule source, TransmissionSchedule target)
        {
            // A null on either side counts as unequal, as does any day for which either schedule
            // has no intervals.
            if (source == null || target == null)
                return false;

            foreach (DayOfWeek dayOfWeek in TransmissionScheduleFactory.SortedDaysOfTheWeek)
            {
                WeekdayHourlyEnabledIntervals sourceIntervals = source.GetWeekdayIntervals(dayOfWeek);
                WeekdayHourlyEnabledIntervals targetIntervals = target.GetWeekdayIntervals(dayOfWeek);

                if (sourceIntervals != null && targetIntervals != null)
                {
                    bool[] sourceHours = sourceIntervals.GetHourStateVector();
                    bool[] targetHours = targetIntervals.GetHourStateVector();

                    // Each day compares its 24 hourly on/off states, and the first mismatch
                    // returns false.
                    for (int index = 0; index < 24; index++)
                    {
                        if (sourceHours[index] != targetHours[index])
                            return false;
                    }
                }
                else
                    return false;
            }

            return true;
        }

        private void PlayerConfiguration_ValueChanged(object sender, EventArgs e)
        {
            PlayerFolder playerFolder = sender as PlayerFolder;
            if (playerFolder != null)
            {
                TransmissionScheduleResolver(playerFolder.TransmissionSchedulePath);
            }
        }

        private void Players_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (PlayerFolder player in e.NewItems)
                    RegisterPlayer(player);
            }

            // Departing players only lose the configuration handler; cached schedule items stay in
            // the cache.
            if (e.OldItems != null)
            {
                foreach (PlayerFolder player in e.OldItems)
                    player.ConfigurationChanged -= PlayerConfiguration_ValueChanged;
            }
        }

        private void RegisterPlayer(PlayerFolder player)
        {
            // The handler is attached even when no path is configured yet, so a path set later is
            // still resolved.
            player.ConfigurationChanged += PlayerConfiguration_ValueChanged;

            if (player.Config != null && !string.IsNullOrEmpty(player.Config.TransmissionSchedulePath))
                TransmissionScheduleResolver(player.Config.TransmissionSchedulePath);
        }

        [ContractVerification(false)]
        private void TransmissionSchedulePointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            BackboneDataPointer pointer = sender as BackboneDataPointer;
            if (pointer != null)
            {
                // The handler detaches itself, so it runs once per pointer. A failed resolve
                // leaves the path uncached, so the next request for that path tries to resolve it
                // again.
                pointer.PointerResolved -= TransmissionSchedulePointer_PointerResolved;

                if (e.Successful)
                {
                    // The item is cached under the pointer's full path.
                    BackboneDataItem item = _dataServer[pointer] as BackboneDataItem;
                    if (item != null)
                        BuildPendingTransmissionData(pointer.FullPath, item);
                }
            }
        }

        [ContractVerification(false)]
        private void TransmissionScheduleResolver(string transmissionSchedulePath)
        {
            if (!string.IsNullOrEmpty(transmissionSchedulePath))
            {
                // Uncached paths are resolved: a valid pointer is read at once; otherwise the
                // lookup waits for PointerResolved. For a cached path, the stored item is re-sent
                // to the matching players.
                if (!_transmissionSchedules.ContainsKey(transmissionSchedulePath))
                {
                    BackboneDataPointer resolvedPointer = _dataServer.ResolvePointer(transmissionSchedulePath);
                    if (resolvedPointer.IsValid)
                    {
                        var backboneItem = _dataServer[resolvedPointer] as BackboneDataItem;
                        BuildPendingTransmissionData(transmissionSchedulePath, backboneItem);
                    }
                    else
                        resolvedPointer.PointerResolved += TransmissionSchedulePointer_PointerResolved;
                }
                else
                    NotifyTransmissionScheduleBindings(transmissionSchedulePath, _transmissionSchedules[transmissionSchedulePath]);
            }
        }

        private void TransmissionSchedule_ValueChanged(object sender, EventArgs e)
        {
            BackboneData backboneData = sender as BackboneData;

            if (backboneData != null)
            {
                // A changed value is re-parsed and pushed to every player configured with this
                // item's path.
                NotifyTransmissionScheduleBindings(backboneData.Pointer.FullPath, backboneData);
            }
        }
    }
}
