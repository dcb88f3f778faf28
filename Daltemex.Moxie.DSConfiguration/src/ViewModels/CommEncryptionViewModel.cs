/*
 * Backs the communication encryption page, where three mutually exclusive choices (off, on, on
 * with an exception) drive the description texts shown beneath them. Selecting a choice sets its
 * flag, raises its change notice and then runs its handler. The handler clears the other two flags
 * and loads the matching resource strings and the visibility of the not-encrypted text. Clearing a
 * flag runs the same handler, but its guard finds the flag false and does nothing, so the cascade
 * stops after one level. EncryptedOption and PageTitle are plain stored values with no link to the
 * flags.
 */
using System.Windows;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public sealed class CommEncryptionViewModel : DSConfigurationViewModel
    {
        private string _pageTitle;
        private string _encryptedOption;
        private string _whatIsEncryptedDescription;
        private string _whatIsNotEncryptedDescription;
        private bool _isOffSelected;
        private bool _isOnSelected;
        private bool _isOnSpecialSelected;
        /// <summary>
        /// Starts as Visibility.Visible, the enum's zero value, until one of the selection handlers
        /// sets it.
        /// </summary>
        private Visibility _notEncryptedDescriptionVisibility;

        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                if (_pageTitle != value)
                {
                    _pageTitle = value;
                    OnPropertyChanged("PageTitle");
                }
            }
        }

        public string EncryptedOption
        {
            get { return _encryptedOption; }
            set
            {
                if (_encryptedOption != value)
                {
                    _encryptedOption = value;
                    OnPropertyChanged("EncryptedOption");
                }
            }
        }

        public string WhatIsEncryptedDescription
        {
            get { return _whatIsEncryptedDescription; }
            set
            {
                if (_whatIsEncryptedDescription != value)
                {
                    _whatIsEncryptedDescription = value;
                    OnPropertyChanged("WhatIsEncryptedDescription");
                }
            }
        }

        public string WhatIsNotEncryptedDescription
        {
            get { return _whatIsNotEncryptedDescription; }
            set
            {
                if (_whatIsNotEncryptedDescription != value)
                {
                    _whatIsNotEncryptedDescription = value;
                    OnPropertyChanged("WhatIsNotEncryptedDescription");
                }
            }
        }

        public bool IsOffSelected
        {
            get { return _isOffSelected; }
            set
            {
                if (_isOffSelected != value)
                {
                    _isOffSelected = value;
                    OnPropertyChanged("IsOffSelected");
                    // Runs after the field and its notice are updated, so the handler's
                    // IsOffSelected check reads the new value.
                    OffSelected();
                }

            }
        }

        public bool IsOnSelected
        {
            get { return _isOnSelected; }
            set
            {
                if (_isOnSelected != value)
                {
                    _isOnSelected = value;
                    OnPropertyChanged("IsOnSelected");
                    OnSelected();
                }
            }
        }

        public bool IsOnSpecialSelected
        {
            get { return _isOnSpecialSelected; }
            set
            {
                if (_isOnSpecialSelected != value)
                {
                    _isOnSpecialSelected = value;
                    OnPropertyChanged("IsOnSpecialSelected");
                    OnExceptSelected();
                }
            }
        }

        public Visibility NotEncryptedDescriptionVisibility
        {
            get { return _notEncryptedDescriptionVisibility; }
            set
            {
                if (_notEncryptedDescriptionVisibility != value)
                {
                    _notEncryptedDescriptionVisibility = value;
                    OnPropertyChanged("NotEncryptedDescriptionVisibility");
                }
            }
        }

        /// <summary>
        /// Example: with Off selected, setting IsOnSelected to true lands here. IsOffSelected goes
        /// false, and its setter calls OffSelected, which returns at once because that flag is now
        /// false.
        /// </summary>
        private void OnSelected()
        {
            if (IsOnSelected)
            {
                IsOffSelected = false;
                IsOnSpecialSelected = false;
                WhatIsEncryptedDescription = Resources.CommEncryptionOptions.Txt_EncryptOn_EncDetail;
                // The on choice has no not-encrypted text, so that text is emptied as well as
                // collapsed; the other two choices fill it and make it visible.
                WhatIsNotEncryptedDescription = "";
                NotEncryptedDescriptionVisibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Same pattern as OnSelected for the third choice: it clears the other two flags, then
        /// shows both the encrypted and not-encrypted texts from its own resource entries.
        /// </summary>
        private void OnExceptSelected()
        {
            if (IsOnSpecialSelected)
            {
                IsOnSelected = false;
                IsOffSelected = false;
                WhatIsEncryptedDescription = Resources.CommEncryptionOptions.Txt_EncryptOnExceptFiles_EncDetail;
                WhatIsNotEncryptedDescription = Resources.CommEncryptionOptions.Txt_EncryptOnExceptFiles_NotEncDetail;
                NotEncryptedDescriptionVisibility = Visibility.Visible; 
            }
        }

        private void OffSelected()
        {
            // Setting a flag to false also triggers this call; the guard keeps deselection from
            // touching the other flags or the texts, so deselecting every choice leaves the last
            // texts in place.
            if (IsOffSelected)
            {
                IsOnSelected = false;
                IsOnSpecialSelected = false;
                WhatIsEncryptedDescription = Resources.CommEncryptionOptions.Txt_EncryptOff_EncDetail;
                WhatIsNotEncryptedDescription = Resources.CommEncryptionOptions.Txt_EncryptOff_NotEncDetail;
                NotEncryptedDescriptionVisibility = Visibility.Visible;

            }
        }
    }
}
