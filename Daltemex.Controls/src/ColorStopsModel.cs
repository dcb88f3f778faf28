/*
 * Keeps a collection of color stops ordered by Offset and derives per-stop data from that order
 * and from a Min to Max range. Each insert or removal rebuilds a sorted array exposed as
 * SortedCache. Each Offset, AbsoluteValue or UserColor change re-sorts it and gives each stop its
 * index as Rank. When the array is rebuilt or a rank moves, the offsets go to the IColorProvider
 * and each stop's PaletteColor is refreshed. Offset and AbsoluteValue are kept in step by a linear
 * mapping, and stop notifications are re-raised by the collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;

namespace Daltemex.Controls
{
    /// <summary>
    /// A collection of <see cref="ColorStopItemModel"/> which are observable
    /// </summary>
    public class ColorStopsModel : ObservableCollection<ColorStopItemModel>
    {
        #region Fields
        private ReadOnlyCollection<ColorStopItemModel> _SortedCache;
        private ColorStopItemModel[] _SortedInternalCache;

        private string _CurrentPaleteName;

        private double _Min;
        private double _Max;

        private IColorProvider _ColorProvider;

        /// <summary>
        /// Guards the Offset/AbsoluteValue round trip: while it is set, UpdateAbsoluteValue returns
        /// at once, so the Offset written back by UpdateOffsetValue does not start another pass.
        /// </summary>
        private bool _updatingAbsolute = false;
        #endregion

        #region ObservableCollection
        /// <summary>
        /// Subscribes before the base insert, then rebuilds the cache at the new size and computes
        /// the new stop's AbsoluteValue from its Offset; null items are rejected.
        /// </summary>
        protected override void InsertItem(int index, ColorStopItemModel item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            item.PropertyChanged += item_PropertyChanged;
            base.InsertItem(index, item);
            UpdateRank(true);
            UpdateAbsoluteValue(item);
        }

        protected override void RemoveItem(int index)
        {
            ColorStopItemModel item = this[index];
            if (item != null)
                item.PropertyChanged -= item_PropertyChanged;
            base.RemoveItem(index);
            UpdateRank(true);
        }

        /// <summary>
        /// Replacing or moving stops is rejected; only insert, remove and clear maintain the item
        /// subscriptions and the cache.
        /// </summary>
        protected override void SetItem(int index, ColorStopItemModel item)
        {
            throw new NotSupportedException("ColorStopsModel does not support setting items");
        }
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            throw new NotSupportedException("ColorStopsModel does not support item move");
        }

        protected override void ClearItems()
        {
            foreach (ColorStopItemModel item in this.Items)
            {
                if (item != null)
                    item.PropertyChanged -= item_PropertyChanged;
            }
            base.ClearItems();


            //base.ClearItems would clear the cache array, but nothing would provide
            //the sorted cache with a new array, so we have to clear its content ourselves.
            if (_SortedInternalCache != null)
            {
                //clear reference to models that the array may still have
                for (int i = 0; i < _SortedInternalCache.Length; i++) _SortedInternalCache[i] = null;
                //remove references to the arrays that were allocated for caching
                _SortedInternalCache = null;
                // SortedCache stays null until the next insert rebuilds it.
                _SortedCache = null;
            }
        }
        #endregion

        /// <summary>
        /// Orders by Offset and treats null as equal to anything. Array.Sort is not stable, so
        /// stops with the same Offset may swap ranks between sorts.
        /// </summary>
        static Comparison<ColorStopItemModel> _Comparer = (a, b) =>
        {
            if (a == null || b == null)
                return 0;
            return a.Offset.CompareTo(b.Offset);
        };

        public ReadOnlyCollection<ColorStopItemModel> SortedCache
        {
            get
            {
                return _SortedCache;
            }
        }

        #region Properties


        public string CurrentPaleteName
        {
            get
            {
                return _CurrentPaleteName;
            }
            set
            {
                _CurrentPaleteName = value;
                OnCurrentPaletteChanged(_CurrentPaleteName);
            }
        }

        public double Min
        {
            get
            {
                return _Min;
            }
            // Changing Min or Max does not recompute existing values; the new range applies at the
            // next insert or at the next Offset or AbsoluteValue change.
            set
            {
                _Min = value;
            }
        }

        public double Max
        {
            get
            {
                return _Max;
            }
            set
            {
                _Max = value;
            }
        }

        public IColorProvider ColorProvider
        {
            get
            {
                return _ColorProvider;
            }
            set
            {
                if (_ColorProvider != value)
                {
                    IColorProvider old = _ColorProvider;
                    _ColorProvider = value;
                    OnColorProviderChanged(old, _ColorProvider);
                }
            }
        }
        #endregion

        private void OnCurrentPaletteChanged(string newValue)
        {
            if (_ColorProvider != null)
            {
                _ColorProvider.PaletteName = newValue;
                //refreesh colors of each item
                RefereshPaletteColorsOnItems();
            }
            OnPropertyChanged(new PropertyChangedEventArgs("CurrentPaleteName"));
        }

        /// <summary>
        /// Offset and AbsoluteValue changes re-rank and then derive the other value, while
        /// UserColor changes only re-rank. The event is then re-raised from the collection with the
        /// stop's property name, including Rank changes made by UpdateRank.
        /// </summary>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Offset")
            {
                UpdateRank(false);
                UpdateAbsoluteValue(sender as ColorStopItemModel);
            }

            if (e.PropertyName == "AbsoluteValue")
            {
                UpdateRank(false);
                UpdateOffsetValue(sender as ColorStopItemModel);
            }

            if (e.PropertyName == "UserColor")
            {
                UpdateRank(false);
            }

            OnPropertyChanged(e);
        }

        private void ResfreshColorProviderState()
        {
            if (_ColorProvider != null && _SortedInternalCache != null)
                _ColorProvider.BuildColorSet(_SortedInternalCache.Select(s => s.Offset).ToArray());
        }
        /// <summary>
        /// Rebuilds the provider's color set from the offsets in sorted order, then sets each
        /// stop's PaletteColor from GetColor at its Offset, so stops without a UserColor also
        /// change EffectiveColor. Does nothing when there is no provider or no cache.
        /// </summary>
        private void RefereshPaletteColorsOnItems()
        {
            if (_ColorProvider == null || _SortedInternalCache == null) return;
            ResfreshColorProviderState();
            for (int i = 0; i < _SortedInternalCache.Length; i++)
            {
                ColorStopItemModel item = _SortedInternalCache[i];
                if (item != null) item.PaletteColor = _ColorProvider.GetColor(item.Offset);
            }
        }

        /// <summary>
        /// Maps Offset linearly into Min..Max: Min 10, Max 30 and Offset 0.25 give 10 + 0.25 * 20 =
        /// 15. Setting AbsoluteValue raises its event, which writes Offset back through
        /// UpdateOffsetValue; the guard makes that echo return here without recursing.
        /// </summary>
        public void UpdateAbsoluteValue(ColorStopItemModel itemModel)
        {
            if (itemModel == null || _updatingAbsolute) 
                return;

            _updatingAbsolute = true;

            try
            {
                double range = Max - Min;
                double absoluteValue = Min + (itemModel.Offset * range);
                if (itemModel.AbsoluteValue != absoluteValue)
                {
                    itemModel.AbsoluteValue = absoluteValue;
                }
            }
            finally
            {
                _updatingAbsolute = false;
            }
        }

        private void UpdateOffsetValue(ColorStopItemModel itemModel)
        {
            // When Min equals Max every offset maps to the same value, so the offset is kept.
            if (itemModel != null && Max != Min)
            {
                double range = Max - Min;
                // Inverse of the absolute mapping; e.g. 15 in [10,30] gives 0.25.
                itemModel.Offset = (itemModel.AbsoluteValue - Min) / range;
            }
        }

        /// <summary>
        /// With resizeCachedArray or no cache, copies the stops in collection order into a new
        /// array wrapped by a new SortedCache; otherwise the existing array is re-sorted in place,
        /// and SortedCache sees this because it wraps that array. E.g. offsets 0.8, 0.2, 0.5 sort
        /// to 0.2, 0.5, 0.8, so in insertion order they receive ranks 2, 0, 1. Palette colors and
        /// the SortedCache notification are refreshed only when the array was rebuilt or a rank
        /// moved.
        /// </summary>
        private void UpdateRank(bool resizeCachedArray)
        {
            bool changed = false;
            if (_SortedInternalCache == null || resizeCachedArray)
            {
                _SortedInternalCache = new ColorStopItemModel[this.Count];
                this.CopyTo(_SortedInternalCache, 0);
                _SortedCache = new ReadOnlyCollection<ColorStopItemModel>(_SortedInternalCache);
                changed = true;
            }
            Array.Sort(_SortedInternalCache, _Comparer);
            for (int i = 0; i < _SortedInternalCache.Length; i++)
            {
                ColorStopItemModel item = _SortedInternalCache[i];
                if (item != null && item.Rank != i)
                {
                    item.Rank = i;
                    changed = true;
                }
            }
            if (changed)
            {
                //refresh the paletteColor on each item, as the positioning has changed
                RefereshPaletteColorsOnItems();
                OnPropertyChanged(new PropertyChangedEventArgs("SortedCache"));
            }
        }

        /// <summary>
        /// Pushes the current palette name into the new provider and recolors the stops; assigning
        /// null leaves the stops' colors as they are.
        /// </summary>
        private void OnColorProviderChanged(IColorProvider old, IColorProvider newInstance)
        {
            if (newInstance != null)
            {
                newInstance.PaletteName = _CurrentPaleteName;
                //refreesh colors of each item
                RefereshPaletteColorsOnItems();
            }
        }
    }
}
