/*
 * Records a change to the stacking order of designer zones so that it can be undone and redone.
 * Each entry of OrderedZones pairs a z-index with a zone name, and zones are found by name through
 * the IZoneNameResolver from the service provider. Undo puts each zone back at its recorded index
 * on its parent. Redo replays Operation: sending each zone to the back or front, moving every zone
 * to one below the lowest or one above the highest recorded index, or, for SetIndex, re-applying
 * the indexes captured in UndoCore. A SetIndex redo therefore needs UndoCore to have run first.
 */
using Daltemex.Undo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Presentation.Design
{
    public sealed class ArrangeZoneUndoAction : UndoAction
    {
        public enum ArrangeOperation
        {
            SendToBack,
            SendBackward,
            BringToFront,
            BringForward,
            SetIndex
        }

        /// <summary>
        /// Key is the z-index that undo restores, and Value is the zone name used to look the zone
        /// up. The SendBackward and BringForward redos also take the lowest or highest Key.
        /// </summary>
        public IEnumerable<KeyValuePair<int, string>> OrderedZones { get; private set; } 
        public ArrangeOperation Operation { get; private set; }
        
        /// <summary>
        /// Queried for an IZoneNameResolver on every GetZone call.
        /// </summary>
        IServiceProvider _ServiceProvider;
        /// <summary>
        /// Filled only by UndoCore for a SetIndex action, sorted by ascending index, and read only
        /// by the SetIndex redo.
        /// </summary>
        List<KeyValuePair<int, string>> _RedoZones;

        public ArrangeZoneUndoAction(IEnumerable<KeyValuePair<int, string>> orderedZones, ArrangeOperation operation, IServiceProvider serviceProvider)
        {
            OrderedZones = orderedZones;
            Operation = operation;
            _ServiceProvider = serviceProvider;
        }

        protected override void RedoCore()
        {
            PerformOperation(Operation);
        }

        protected override void UndoCore()
        {
            // Throws instead of silently doing nothing, so a broken undo entry is reported.
            if (OrderedZones == null)
            {
                throw new Exception("OrderedZones is null");
            }

            // A SetIndex action keeps no target index, so the indexes it left are taken here for redo.
            if (Operation == ArrangeOperation.SetIndex)
            {
                // Example: if zone A is now at 5 and zone B is at 2, the list becomes
                // [(2,B),(5,A)], read before the loop below moves them.
                _RedoZones = OrderedZones.Select(kv => new KeyValuePair<int, string>(System.Windows.Controls.Panel.GetZIndex(GetZone(kv.Value)), kv.Value)).OrderBy(kv => kv.Key).ToList();
            }

            foreach (KeyValuePair<int, string> kv in OrderedZones)
            {
                Daltemex.Presentation.Zones.BaseZone z = GetZone(kv.Value);
                if (z == null)
                {
                    throw new Exception("BaseZone is null");
                }

                if (z.Parent == null)
                {
                    throw new Exception("BaseZone's Parent is null");
                }

                // Indexes are applied in the order OrderedZones enumerates.
                z.Parent.SetIndex(z, kv.Key);
            }
        }

        /// <summary>
        /// SetIndex puts the zones back at the indexes UndoCore found them at, lowest first.
        /// </summary>
        void PerformOperation(ArrangeOperation operation)
        {
            switch (operation)
            {
                case ArrangeOperation.SendToBack:
                    foreach (KeyValuePair<int, string> kv in OrderedZones)
                    {
                        Daltemex.Presentation.Zones.BaseZone z = GetZone(kv.Value);
                        z.Parent.SendToBack(z);
                    }
                    break;
                case ArrangeOperation.SendBackward:
                    {
                        // Example: with recorded indexes 3 and 5, every zone in the set is moved
                        // in turn to index 2.
                        int index = OrderedZones.Min(k => k.Key) - 1;
                        foreach (KeyValuePair<int, string> kv in OrderedZones)
                        {
                            Daltemex.Presentation.Zones.BaseZone z = GetZone(kv.Value);
                            z.Parent.SetIndex(z, index);
                        }
                    }
                    break;
                case ArrangeOperation.BringToFront:
                    foreach (KeyValuePair<int, string> kv in OrderedZones)
                    {
                        Daltemex.Presentation.Zones.BaseZone z = GetZone(kv.Value);
                        z.Parent.SendToFront(z);
                    }
                    break;
                case ArrangeOperation.BringForward:
                    {
                        // Example: with recorded indexes 3 and 5, every zone in the set is moved
                        // in turn to index 6.
                        int index = OrderedZones.Max(k => k.Key) + 1;
                        foreach (KeyValuePair<int, string> kv in OrderedZones)
                        {
                            Daltemex.Presentation.Zones.BaseZone z = GetZone(kv.Value);
                            z.Parent.SetIndex(z, index);
                        }
                    }
                    break;
                case ArrangeOperation.SetIndex:
                    foreach (KeyValuePair<int, string> kv in _RedoZones)
                    {
                        Daltemex.Presentation.Zones.BaseZone z = GetZone(kv.Value);
                        z.Parent.SetIndex(z, kv.Key);
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns null when the provider has no IZoneNameResolver. Otherwise it returns whatever
        /// the resolver's FindZone gives for the name.
        /// </summary>
        private Daltemex.Presentation.Zones.BaseZone GetZone(string zoneName)
        {
            var znr = _ServiceProvider.GetService(typeof(IZoneNameResolver)) as IZoneNameResolver;
            if (znr != null)
            {
                return znr.FindZone(zoneName);
            }
            return null;
        }



        /// <summary>
        /// Gives the display text for this action. The formatted fallback covers values outside the
        /// five named operations.
        /// </summary>
        public override string ToString()
        {
            switch (Operation)
            {
                case ArrangeOperation.SendToBack:
                    return "Send to Back";

                case ArrangeOperation.SendBackward:
                    return "Send Backward";

                case ArrangeOperation.BringToFront:
                    return "Bring to Front";

                case ArrangeOperation.BringForward:
                    return "Bring Forward";

                case ArrangeOperation.SetIndex:
                    return "Set Index";
            }
            return string.Format("Arrange Zone: Operation={0}", Operation);
        }
    }
}
