using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Daltemex.Permission.Manager
{
    /// <summary>
    /// Container that defines the access permission attributes.
    /// </summary>
    public class AccessAtributesContainer : INotifyPropertyChanged
    {
        /// <summary>
        /// Whether user allowed to view this module
        /// </summary>
        private bool? _Read;
        /// <summary>
        /// Whether user allowed to write this module
        /// </summary>
        private bool? _Write;
        /// <summary>
        /// Whether user allowed to delete this module
        /// </summary>
        private bool? _Delete;
        /// <summary>
        /// Whether user allowed to change this metadata module
        /// </summary>
        private bool? _ChangeMetadata;
        /// <summary>
        /// Whether this module is available to other IMXplayer
        /// </summary>
        private bool? _PlayerAccess;
        /// <summary>
        /// Whether this module is available to Mediator
        /// </summary>
        private bool? _AppAccess;
        /// <summary>
        /// View attribute to be used for view permission for SQL Managed modules
        /// </summary>
        private bool? _ViewPermission;
        /// <summary>
        /// Change attribute to be used for change permission for SQL Managed modules
        /// </summary>
        private bool? _ChangePermission;
        /// <summary>
        /// Access to none
        /// </summary>
        private bool _None;

        /// <summary>
        /// Whether user allowed to view this module
        /// </summary>
        public bool? Read
        {
            get
            {
                return _Read;
            }
            set
            {
                _Read = value;
                OnPropertyChanged();
                // Clearing Read also clears Write, Delete and ChangeMetadata, because those rights
                // are only kept alongside read access.
                if (_Read == false)
                {
                    // These assignments run through the setters, so each raises its own change
                    // event and refreshes PlayerAccess and AppAccess.
                    Write = false;
                    Delete = false;
                    ChangeMetadata = false;
                }
                NotifyDependentPropertyChanges(nameof(Read));
            }
        }
        /// <summary>
        /// Whether user allowed to write this module
        /// </summary>
        public bool? Write
        {
            get
            {
                return _Write;
            }
            set
            {
                _Write = value;
                OnPropertyChanged();
                // Granting Write forces Read on, mirroring the rule in Delete.
                if (_Write == true)
                {
                    Read = true;
                }
                NotifyDependentPropertyChanges(nameof(Write));
            }
        }
        /// <summary>
        /// Whether user allowed to delete this module
        /// </summary>
        public bool? Delete
        {
            get
            {
                return _Delete;
            }
            set
            {
                _Delete = value;
                OnPropertyChanged();
                // Granting Delete forces Read on, keeping the rule that no right exists without
                // read. Setting Delete to false or null leaves Read as it is.
                if (_Delete == true)
                {
                    // Read is set to true here, so its setter does not cascade back into Delete
                    // and the two setters cannot loop.
                    Read = true;
                }
                NotifyDependentPropertyChanges(nameof(Delete));
            }
        }
        /// <summary>
        /// Whether user allowed to change this metadata module
        /// </summary>
        public bool? ChangeMetadata
        {
            get
            {
                return _ChangeMetadata;
            }
            set
            {
                _ChangeMetadata = value;
                OnPropertyChanged();
                // Granting ChangeMetadata forces Read on, mirroring the rule in Delete.
                if (_ChangeMetadata == true)
                {
                    Read = true;
                }
                NotifyDependentPropertyChanges(nameof(ChangeMetadata));
            }
        }
        /// <summary>
        /// Whether this module is available to other IMXplayer
        /// </summary>
        public bool? PlayerAccess
        {
            get
            {
                // Derived from the four basic rights, so the stored field is overwritten on every
                // read. Any null gives null; otherwise the result is true only when all four are
                // true. For example, true/true/false/true gives false.
                if (Read == null || Write == null || Delete == null || ChangeMetadata == null)
                {
                    _PlayerAccess = null;
                }
                else
                {
                    _PlayerAccess = Read.Value == true && Write.Value == true && Delete.Value == true && ChangeMetadata.Value == true;
                }
                return _PlayerAccess;
            }
            set
            {
                // The value assigned here is only a transient; the getter recomputes it from the
                // four rights.
                _PlayerAccess = value;
                OnPropertyChanged();

                // Read is assigned first. When the value is false, its cascade already clears the
                // other three, and the following assignments repeat that. When the value is true,
                // Delete and ChangeMetadata set Read again, which has no further effect.
                Read = _PlayerAccess;
                Write = _PlayerAccess;
                Delete = _PlayerAccess;
                ChangeMetadata = _PlayerAccess;
            }
        }

        /// <summary>
        /// Whether this module is available to Mediator
        /// </summary>
        public bool? AppAccess
        {
            get
            {
                // Same derivation as PlayerAccess, so both properties always report the same
                // value.
                if (Read == null || Write == null || Delete == null || ChangeMetadata == null)
                {
                    _AppAccess = null;
                }
                else
                {
                    _AppAccess = Read.Value == true && Write.Value == true && Delete.Value == true && ChangeMetadata.Value == true;
                }

                return _AppAccess;
            }
            set
            {
                _AppAccess = value;
                OnPropertyChanged();
                // Sets all four basic rights to the one value, in the same order and with the same
                // cascades as PlayerAccess.
                Read = _AppAccess;
                Write = _AppAccess;
                Delete = _AppAccess;
                ChangeMetadata = _AppAccess;
            }
        }

        /// <summary>
        /// View attribute to be used for view permission for SQL Managed modules
        /// </summary>
        public bool? ViewPermission
        {
            get
            {
                return _ViewPermission;
            }
            set
            {
                _ViewPermission = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Change attribute to be used for change permission for SQL Managed modules
        /// </summary>
        public bool? ChangePermission
        {
            get
            {
                return _ChangePermission;
            }
            set
            {
                _ChangePermission = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Access to none
        /// </summary>
        public bool None
        {
            get
            {
                return _None;
            }
            set
            {
                _None = value;
                OnPropertyChanged();
            }
        }

        public AccessAtributesContainer()
        {
            // Read is set before the others so that the false values that follow do not trigger
            // any cascade. The default is read-only access.
            Read = true;
            Write = false;
            Delete = false;
            ChangeMetadata = false;
            ViewPermission = false;
            ChangePermission = false;
            None = false;
        }

        /// <summary>
        /// Converts AccessAtributesContainer into Backbone access attributes
        /// </summary>
        public Daltemex.Common.AccessAttributes ConvertToAccessAttributes()
        {
            // Starts from the empty flag set. A property holding null adds no flag, so a
            // three-state container converts the same as one holding false.
            Common.AccessAttributes result = 0;

            // None overrides every other property and yields no rights, even if Read or other
            // rights are true.
            if (None)
            {
                return result;
            }

            if (Read == true)
            {
                result |= Daltemex.Common.AccessAttributes.Read;
            }
            if (Write == true)
            {
                result |= Daltemex.Common.AccessAttributes.Write;
            }
            if (Delete == true)
            {
                result |= Daltemex.Common.AccessAttributes.Delete;
            }
            if (ChangeMetadata == true)
            {
                result |= Daltemex.Common.AccessAttributes.ChangeMetadata;
            }
            if (ViewPermission == true)
            {
                result |= Daltemex.Common.AccessAttributes.ViewPermission;
            }

            if (ChangePermission == true)
            {
                result |= Daltemex.Common.AccessAttributes.ChangePermission;
            }

            return result;
        }

        /// <summary>
        /// Merges a three-state edit into an existing setting, flag by flag. True grants the flag,
        /// false removes it, and null keeps the existing value. For example, if the new Read is
        /// null and the existing Read is true, Read is granted. If the new Write is false and the
        /// existing Write is true, Write is removed. None is not consulted here.
        /// </summary>
        public static Common.AccessAttributes MergePermissions(AccessAtributesContainer newPermissionSetting, AccessAtributesContainer existingPermission)
        {
            Common.AccessAttributes result = 0;

            // A null in the new setting means "unchanged". Only an existing true carries over; an
            // existing false or null adds nothing.
            if (newPermissionSetting.Read == null && existingPermission.Read == true)
            {
                result |= Daltemex.Common.AccessAttributes.Read;
            }

            if (newPermissionSetting.Read == true)
            {
                result |= Daltemex.Common.AccessAttributes.Read;
            }

            if (newPermissionSetting.Write == null && existingPermission.Write == true)
            {
                result |= Daltemex.Common.AccessAttributes.Write;
            }

            if (newPermissionSetting.Write == true)
            {
                result |= Daltemex.Common.AccessAttributes.Write;
            }

            if (newPermissionSetting.Delete == null && existingPermission.Delete == true)
            {
                result |= Daltemex.Common.AccessAttributes.Delete;
            }

            if (newPermissionSetting.Delete == true)
            {
                result |= Daltemex.Common.AccessAttributes.Delete;
            }

            if (newPermissionSetting.ChangeMetadata == null && existingPermission.ChangeMetadata == true)
            {
                result |= Daltemex.Common.AccessAttributes.ChangeMetadata;
            }

            if (newPermissionSetting.ChangeMetadata == true)
            {
                result |= Daltemex.Common.AccessAttributes.ChangeMetadata;
            }


            // ViewPermission and ChangePermission have no cascades in the setters, so they merge
            // independently of Read.
            if (newPermissionSetting.ViewPermission == null && existingPermission.ViewPermission == true)
            {
                result |= Daltemex.Common.AccessAttributes.ViewPermission;
            }

            if (newPermissionSetting.ViewPermission == true)
            {
                result |= Daltemex.Common.AccessAttributes.ViewPermission;
            }

            if (newPermissionSetting.ChangePermission == null && existingPermission.ChangePermission == true)
            {
                result |= Daltemex.Common.AccessAttributes.ChangePermission;
            }

            if (newPermissionSetting.ChangePermission == true)
            {
                result |= Daltemex.Common.AccessAttributes.ChangePermission;
            }

            return result;
        }

        /// <summary>
        /// Does nothing when mPermission is null. Every property is set to true or false, so the
        /// container ends with no null values. Read is assigned first, so a missing Read flag
        /// clears the other rights before the later assignments restore them from their own flags.
        /// None is left untouched.
        /// </summary>
        public static void ConvertFromAccessAttributes(Common.AccessAttributes access, ref AccessAtributesContainer mPermission)
        {
            if (mPermission != null)
            {
                if ((access & Common.AccessAttributes.Read) == Common.AccessAttributes.Read)
                {
                    mPermission.Read = true;
                }
                else
                {
                    mPermission.Read = false;
                }

                if ((access & Common.AccessAttributes.Write) == Common.AccessAttributes.Write)
                {
                    mPermission.Write = true;
                }
                else
                {
                    mPermission.Write = false;
                }

                // A set Delete or ChangeMetadata flag forces Read on through the setter, even when
                // the Read flag is absent from access.
                if ((access & Common.AccessAttributes.Delete) == Common.AccessAttributes.Delete)
                {
                    mPermission.Delete = true;
                }
                else
                {
                    mPermission.Delete = false;
                }

                if ((access & Common.AccessAttributes.ChangeMetadata) == Common.AccessAttributes.ChangeMetadata)
                {
                    mPermission.ChangeMetadata = true;
                }
                else
                {
                    mPermission.ChangeMetadata = false;
                }

                if ((access & Common.AccessAttributes.ChangePermission) == Common.AccessAttributes.ChangePermission)
                {
                    mPermission.ChangePermission = true;
                }
                else
                {
                    mPermission.ChangePermission = false;
                }

                if ((access & Common.AccessAttributes.ViewPermission) == Common.AccessAttributes.ViewPermission)
                {
                    mPermission.ViewPermission = true;
                }
                else
                {
                    mPermission.ViewPermission = false;
                }
            }
        }

        /// <summary>
        /// Parses the input, translating it to a (bool?).
        /// </summary>
        /// <param name="value">The input value to convert.</param>
        /// <param name="result">The conversion result, if any.</param>
        /// <returns></returns>
        public static bool TryParseNullable(object value, ref bool? result)
        {
            // A null input is a valid result meaning the third, undetermined state, so the method
            // returns true rather than failing.
            if (value == null)
            {
                result = null;
                return true;
            }

            bool r;
            // Parses the ToString text, so both a boxed bool and the strings "True" and "False"
            // are accepted, with case ignored. Any other input leaves result unchanged and returns
            // false.
            if (bool.TryParse(value.ToString(), out r))
            {
                result = r;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Queries the specified permissions for any you have, which are in a third state.
        /// </summary>
        /// <param name="perm">Permissions to check</param>
        /// <returns>True, if any permissions were set to a third state, or false if all permissions are set to one of two boolean states.</returns>
        public static bool IsIsThreeStatePermissionUsed(AccessAtributesContainer perm)
        {
            // Covers the six rights that are merged. PlayerAccess and AppAccess are derived from
            // the first four, and None cannot hold a null.
            return perm.Read == null || perm.Write == null || perm.Delete == null ||
                perm.ChangeMetadata == null || perm.ViewPermission == null || perm.ChangePermission == null;
        }

        /// <summary>
        /// Only the four basic rights feed PlayerAccess and AppAccess, so only their changes
        /// re-notify those two properties for bindings.
        /// </summary>
        private void NotifyDependentPropertyChanges(string propertyName)
        {
            if (propertyName == nameof(Read) || propertyName == nameof(Write) || 
                propertyName == nameof(Delete) || propertyName == nameof(ChangeMetadata))
            {
                OnPropertyChanged(nameof(PlayerAccess));
                OnPropertyChanged(nameof(AppAccess));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is given.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
