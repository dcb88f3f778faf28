/*
 * Models one color stop: a position (Offset) with its rank and absolute value, and a color
 * resolved from a palette color and an optional user override. EffectiveColor is the user color
 * when one is set and the palette color otherwise, and the three color setters call each other to
 * keep that rule. The color setters raise PropertyChanged on every assignment, while Offset, Rank
 * and AbsoluteValue raise it only when the value actually changes.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Daltemex.Controls
{
    /// <summary>
    /// Represents an item model for Color Stops
    /// </summary>
    public class ColorStopItemModel : INotifyPropertyChanged
    {

        #region Fields

        private Color _PaletteColor;
        private Color? _UserColor;
        private Color _EffectiveColor;

        private double _Offset;

        /// <summary>
        /// Set to the previous rank just before the Rank notification is raised, so handlers can
        /// compare old and new; it starts at 0.
        /// </summary>
        public int OldRank; // Provided to notify if the rank has changed
        private int _Rank;

        private double _AbsoluteValue;
        #endregion

        public Color PaletteColor
        {
            get
            {
                return _PaletteColor;
            }
            set
            {
                _PaletteColor = value;
                OnPropertyChanged("PaletteColor");
                OnPaletteColorChanged();
            }
        }
        public Color? UserColor
        {
            get
            {
                return _UserColor;
            }
            set
            {
                _UserColor = value;
                OnPropertyChanged("UserColor");
                OnUserColorChanged();
            }
        }

        /// <summary>
        /// Assigning a color that differs from PaletteColor stores it as UserColor. _EffectiveColor
        /// is written first, so OnUserColorChanged finds it already equal and does not set it
        /// again. E.g. with palette red, setting blue makes UserColor blue, and a later palette
        /// change to green leaves EffectiveColor blue. Assigning the palette color does not clear
        /// UserColor.
        /// </summary>
        public Color EffectiveColor
        {
            get
            {
                return _EffectiveColor;
            }
            set
            {
                _EffectiveColor = value;
                if (_EffectiveColor != _PaletteColor)
                    UserColor = EffectiveColor;
                OnPropertyChanged("EffectiveColor");
            }
        }

        public double Offset
        {
            get
            {
                return _Offset;
            }
            set
            {
                if (_Offset != value)
                {
                    _Offset = value;
                    OnPropertyChanged("Offset");
                }
            }
        }

        public int Rank
        {
            get
            {
                return _Rank;
            }
            set
            {
                if (_Rank != value)
                {
                    OldRank = _Rank;
                    _Rank = value;
                    OnPropertyChanged("Rank");
                }
            }
        }

        public double AbsoluteValue
        {
            get
            {
                return _AbsoluteValue;
            }
            set
            {
                if (value != _AbsoluteValue)
                {
                    _AbsoluteValue = value;
                    OnPropertyChanged("AbsoluteValue");
                }
            }
        }

        private void OnPaletteColorChanged()
        {
            if (!UserColor.HasValue)
                EffectiveColor = PaletteColor;
        }

        private void OnUserColorChanged()
        {
            if (!UserColor.HasValue)
                EffectiveColor = PaletteColor;
            else if (EffectiveColor != UserColor.Value)
                EffectiveColor = UserColor.Value;
        }

        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
