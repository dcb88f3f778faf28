/*
 * Backs an editor for custom metadata fields stored as XML. Groups hold field elements, and each
 * field carries name, type and format attributes in that order. Edits go in place into the
 * additional-fields document, while the default-fields document is read for lookups and only has
 * its choice lists kept in step. The constructor takes both documents from the server's metadata
 * storage and fills Groups. Selecting a group fills Fields, and selecting a field fills FieldName,
 * FieldType and Choices, both through side effects in OnPropertyChanged. Groups and Fields hold
 * the live document elements, UpdateFieldsOnGroup writes Fields back as the selected group's
 * children, and SaveFile hands both documents back to storage.
 */
namespace Daltemex.Controls
{
    #region Using Directives

    #region

    using Infralution.Localization.Wpf;
    using Daltemex.Controls.Localization;
    using Daltemex.Controls.Localization;
    using Daltemex.Data;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Xml.Linq;

    #endregion

    #endregion

    /// <summary>
    /// Each setter of a property with a private backing field raises PropertyChanged even when the
    /// value is unchanged; NewFields and Owner are auto-properties and raise nothing.
    /// </summary>
    public sealed class CustomMetadataViewModel : INotifyPropertyChanged
    {
        #region Declaration Section

        #region Private Properties

        /// <summary>
        /// Group elements of the additional-fields document, filled by RefreshGroups in name order;
        /// they are the same instances as in the document, so edits through them change it.
        /// </summary>
        private ObservableCollection<XElement> _groups;
        /// <summary>
        /// Field elements of the selected group in document order; again the live instances, which
        /// ModifyMetadataField edits directly through this list.
        /// </summary>
        private ObservableCollection<XElement> _fields;
        /// <summary>
        /// Items of the selected choice field's comma-separated format; the UI edits this list and
        /// AddMetadataField and ModifyMetadataField join it back with commas.
        /// </summary>
        private ObservableCollection<string> _choices;
        /// <summary>
        /// Set once in the constructor to two localized entries, new first, then existing.
        /// </summary>
        private ObservableCollection<string> _options;
        private string _fieldName;
        private string _fieldType;
        private LocalBackboneServer _localServer;
        /// <summary>
        /// Root of the additional-fields document; every group and field added, removed or renamed
        /// here ends up in this element.
        /// </summary>
        private XElement _metaDataFile = null;
        /// <summary>
        /// Root of the default-fields document; searched by the lookups, and written only where
        /// choice lists are copied into same-named fields.
        /// </summary>
        private XElement _defaultMetadataFile = null;
        private XElement _selectedGroup;
        private XElement _selectedField;
        private string _selectedChoice;
        private bool _addingField;
        private bool _choiceEnabled;
        private string _dataTypeSelected;
        private List<string> _choicesList;
        private string _existingChoices;
        private bool _choicesVisibility;

        #endregion

        #region Public Properties

        #region AddingField

        public bool AddingField
        {
            get { return _addingField; }
            set
            {
                _addingField = value;
                OnPropertyChanged("AddingField");
            }
        }

        #endregion

        #region ChoiceEnabled

        public bool ChoiceEnabled
        {
            get { return _choiceEnabled; }
            set
            {
                _choiceEnabled = value;
                OnPropertyChanged("ChoiceEnabled");
            }
        }

        #endregion

        #region ChoicesVisibility

        public bool ChoicesVisibility
        {
            get { return _choicesVisibility; }
            set
            {
                _choicesVisibility = value;
                OnPropertyChanged("ChoicesVisibility");
            }
        }

        #endregion

        #region Choices

        public ObservableCollection<string> Choices
        {
            get
            {
                return _choices;
            }
            set
            {
                _choices = value;
                OnPropertyChanged("Choices");
            }
        }

        #endregion

        #region ChoiceList 

        public List<string> ChoicesList
        {
            get { return _choicesList; }
            set
            {
                _choicesList = value;
                OnPropertyChanged("ChoicesList");
            }
        }

        #endregion

        #region DataTypeSelected

        public string DataTypeSelected
        {
            get { return _dataTypeSelected; }
            set
            {
                _dataTypeSelected = value;
                OnPropertyChanged("DataTypeSelected");
            }
        }

        #endregion

        #region Existing Choices

        public string ExistingChoices
        {
            get { return _existingChoices; }
            set
            {
                _existingChoices = value;
                OnPropertyChanged("ExistingChoices");
            }
        }

        #endregion

        #region FieldName

        public string FieldName
        {
            get
            {
                return _fieldName;
            }
            set
            {
                _fieldName = value;
                OnPropertyChanged("FieldName");
            }
        }

        #endregion

        #region FieldType

        public string FieldType
        {
            get
            {
                return _fieldType;
            }
            set
            {
                _fieldType = value;
                OnPropertyChanged("FieldType");
            }
        }

        #endregion

        #region Fields

        public ObservableCollection<XElement> Fields
        {
            get
            {
                return _fields;
            }
            set
            {
                _fields = value;
                OnPropertyChanged("Fields");
            }
        }

        #endregion

        #region Field New

        /// <summary>
        /// Not assigned by the constructor; AddMetadataField appends each newly built field here,
        /// so a caller must set it before adding fields.
        /// </summary>
        public ObservableCollection<XElement> NewFields { get; set; }

        #endregion

        #region Groups

        public ObservableCollection<XElement> Groups
        {
            get
            {
                return _groups;
            }
            set
            {
                _groups = value;
                OnPropertyChanged("Groups");
            }
        }

        #endregion

        #region Options

        public ObservableCollection<string> Options
        {
            get
            {
                return _options;
            }
            set
            {
                _options = value;
                OnPropertyChanged("Options");
            }
        }

        #endregion

        #region SelectedChoice

        public string SelectedChoice
        {
            get { return _selectedChoice; }
            set
            {
                _selectedChoice = value;
                OnPropertyChanged("SelectedChoice");
            }
        }

        #endregion

        #region SelectedField

        /// <summary>
        /// A non-null value also reloads FieldName, FieldType and Choices through
        /// OnPropertyChanged, but only while a PropertyChanged handler is attached.
        /// </summary>
        public XElement SelectedField
        {
            get { return _selectedField; }
            set
            {
                _selectedField = value;
                OnPropertyChanged("SelectedField");
            }
        }

        #endregion

        #region LocalServer

        public LocalBackboneServer LocalServer
        {
            get { return _localServer; }
        }

        #endregion

        #region SelectedGroup

        /// <summary>
        /// A non-null value also reloads Fields from the document and clears SelectedField through
        /// OnPropertyChanged, only while a handler is attached.
        /// </summary>
        public XElement SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                _selectedGroup = value;
                OnPropertyChanged("SelectedGroup");
            }
        }

        #endregion

        #region Owner

        public Window Owner { get; set; }

        #endregion
        #endregion
        #endregion

        /// <summary>
        /// Reads both documents from localServer.MetaDataStorage and fills Groups; SelectedGroup
        /// ends up null, so Fields stays empty until a group is chosen.
        /// </summary>
        public CustomMetadataViewModel(LocalBackboneServer localServer)
        {
            Groups = new ObservableCollection<XElement>();
            Fields = new ObservableCollection<XElement>();
            Options = new ObservableCollection<string>();
            Choices = new ObservableCollection<string>();
            ChoicesList = new List<string>();
            Options.Add(Properties.Resources.MoxieCommon_New);
            Options.Add(Properties.Resources.MoxieCommon_Existing);
            DataTypeSelected = string.Empty;
            _localServer = localServer;
            //Get Files that contain all the Fields
            _metaDataFile = localServer.MetaDataStorage.AdditionalFieldsMetaData;
            _defaultMetadataFile = localServer.MetaDataStorage.DefaultFieldsMetaData;
            // Refresh all the Groups
            RefreshGroups();
        }

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region AddMetadataField
        /// <summary>
        /// Function to add a field inside the selected Group
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="name">FieldName</param>
        /// <param name="type">FieldType</param>
        /// <returns></returns>
        public XElement AddMetadataField(string groupName, string name, string type)
        {
            // Attributes are added name, type, format in that order, and the rest of the class
            // reads them by position through FirstAttribute, NextAttribute and LastAttribute, not
            // by name.
            XElement metadata_element = new XElement("field");
            XAttribute name_attribute = new XAttribute("name", name);
            XAttribute type_attribute = new XAttribute("type", type);

            metadata_element.Add(name_attribute);
            metadata_element.Add(type_attribute);
            

            //Add the format attribute, choices will be separated by comma.
            if (type.Equals("Choice") || type.Equals("SingleChoice"))
            {
                // Choices "Red", "Blue" join to "Red,Blue," and the trailing comma is then
                // dropped, giving "Red,Blue".
                string choices = string.Empty;
                foreach (var item in Choices)
                {
                    choices += item + ",";
                }
                // Only the last comma is removed; with no choices the string stays empty and the
                // format attribute is empty.
                if (choices.Contains(","))
                {
                    choices = choices.Remove(choices.LastIndexOf(","), 1);
                }
                var format_attribute = new XAttribute("format", choices);
                metadata_element.Add(format_attribute);
            }
            else if(type.Equals("Date"))
            {
                var format_attribute = new XAttribute("format", "yyyy-mm-dd");
                metadata_element.Add(format_attribute);
            }
            else if(type.Equals("Text"))
            {
                var format_attribute = new XAttribute("format", "");
                metadata_element.Add(format_attribute);
            }
            else if (type.Equals("Time"))
            {
                var format_attribute = new XAttribute("format", "hh:mm");
                metadata_element.Add(format_attribute);
            }
            else if (type.Equals("Timespan"))
            {
                var format_attribute = new XAttribute("format", "hh:mm:ss");
                metadata_element.Add(format_attribute);
            }
            else if (type.Equals("Boolean"))
            {
                var format_attribute = new XAttribute("format", "true, false");
                metadata_element.Add(format_attribute);
            }
            else if (type.Equals("Integer"))
            {
                var format_attribute = new XAttribute("format", "0");
                metadata_element.Add(format_attribute);
            }
            else if (type.Equals("Double"))
            {
                var format_attribute = new XAttribute("format", "0.0");
                metadata_element.Add(format_attribute);
            }

            // Attaches to the first group whose name matches groupName ignoring case; with no
            // match FirstOrDefault yields null and Add throws NullReferenceException. A type
            // outside the listed ones gets no format attribute, so its LastAttribute is the type.
            _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(groupName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Add(metadata_element);
            // Reloads the fields of SelectedGroup, which need not be groupName's group, and throws
            // when SelectedGroup is null; it also clears SelectedField.
            RefreshFields();
            // Throws when NewFields has not been assigned; the element is already in the document
            // by then.
            NewFields.Add(metadata_element);
            return metadata_element;
        }
        /// <summary>
        /// Function to add a copy of an existing field inside the given Group
        /// </summary>
        /// <param name="groupName">GroupName</param>
        /// <param name="oldField">Existing field to copy</param>
        /// <returns></returns>
        public XElement AddExistingMetadataField(string groupName, XElement oldField)
        {
            if(oldField!=null)
            {
                // The type is read from the second attribute; only for choice types is the old
                // field's last attribute kept as the choice list, while other types get their
                // default format below rather than the old field's format.
                var choices = (oldField.FirstAttribute.NextAttribute.Value.Equals("Choice") || oldField.FirstAttribute.NextAttribute.Value.Equals("SingleChoice")) ? oldField.LastAttribute.Value : string.Empty;
                var type = oldField.FirstAttribute.NextAttribute.Value;
                XElement metadata_element = new XElement("field");
                // The copy keeps the old field's name, so the same name then exists in more than
                // one group.
                XAttribute name_attribute = new XAttribute("name", oldField.FirstAttribute.Value);
                XAttribute type_attribute = new XAttribute("type", type);

                metadata_element.Add(name_attribute);
                metadata_element.Add(type_attribute);

                //Add the format attribute, choices will be separated by comma.
                if (type.Equals("Choice") || type.Equals("SingleChoice"))
                {
                    var format_attribute = new XAttribute("format", choices);
                    metadata_element.Add(format_attribute);
                }
                else if (type.Equals("Date"))
                {
                    var format_attribute = new XAttribute("format", "yyyy-mm-dd");
                    metadata_element.Add(format_attribute);
                }
                else if (type.Equals("Text"))
                {
                    var format_attribute = new XAttribute("format", "");
                    metadata_element.Add(format_attribute);
                }
                else if (type.Equals("Time"))
                {
                    var format_attribute = new XAttribute("format", "hh:mm");
                    metadata_element.Add(format_attribute);
                }
                else if (type.Equals("Timespan"))
                {
                    var format_attribute = new XAttribute("format", "hh:mm:ss");
                    metadata_element.Add(format_attribute);
                }
                else if (type.Equals("Boolean"))
                {
                    var format_attribute = new XAttribute("format", "true, false");
                    metadata_element.Add(format_attribute);
                }
                else if (type.Equals("Integer"))
                {
                    var format_attribute = new XAttribute("format", "0");
                    metadata_element.Add(format_attribute);
                }
                else if (type.Equals("Double"))
                {
                    var format_attribute = new XAttribute("format", "0.0");
                    metadata_element.Add(format_attribute);
                }

                // Same group lookup as AddMetadataField: the first group matching groupName
                // ignoring case, and NullReferenceException when none matches.
                _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(groupName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Add(metadata_element);
                RefreshFields();
                // Unlike AddMetadataField, the copy is not recorded in NewFields.
                return metadata_element;
            }
            // A null oldField changes nothing.
            return null;
        }
        #endregion
        #region AddMetadataGroup
        /// <summary>
        /// Create a Group Element
        /// </summary>
        /// <param name="name">GroupName</param>
        /// <returns></returns>
        public XElement AddMetadataGroup(string name)
        {
            // The empty-string content leaves the group with no children; no check is made for an
            // existing group with the same name.
            XElement metadata_element = new XElement("group", string.Empty);
            XAttribute metadata_element_group = new XAttribute("name", name);
            metadata_element.Add(metadata_element_group);
            // Appended at the end of the document; RefreshGroups then re-sorts Groups by name and
            // clears SelectedGroup.
            _metaDataFile.Add(metadata_element);
            RefreshGroups();
            return metadata_element;
        }
        #endregion
        #region UpdateChoices
        /// <summary>
        /// Update the List of Choices 
        /// </summary>
        public void UpdateChoices()
        {
            // Requires a non-null SelectedField. Choices is cleared first, so a non-choice field
            // leaves it empty.
            Choices.Clear();
            var choices = (SelectedField.FirstAttribute.NextAttribute.Value.Equals("Choice") || SelectedField.FirstAttribute.NextAttribute.Value.Equals("SingleChoice")) ? SelectedField.LastAttribute.Value : string.Empty;
            string[] split_choice = {","};
            // Splits on commas and drops empty entries without trimming: "Red,,Blue" gives Red and
            // Blue, while "Red, Blue" gives "Red" and " Blue".
            var choice_array = choices.Split(split_choice, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in choice_array)
            {
                Choices.Add(item);
            }
        }
        #endregion
        #region UpdateNameAndType
        /// <summary>
        /// Update the Field Name and Type of the selected Field
        /// </summary>
        public void UpdateNameAndType()
        {
            // Reads name and type by position, relying on the name, type, format attribute order.
            FieldName = SelectedField.FirstAttribute.Value;
            FieldType = SelectedField.FirstAttribute.NextAttribute.Value;
        }
        #endregion

        #region GetField
        /// <summary>
        /// Search a field by Name, it verify in the Default file and in the Additional File
        /// </summary>
        /// <param name="fieldName">FieldName</param>
        /// <returns></returns>
        public XElement GetField(string fieldName)
        {
            // The additional document is searched first, group by group in document order, and the
            // first field whose name matches ignoring case wins; the default document is searched
            // only on a miss, and null is returned when neither has the field.
            XElement selectedField = null;
            // Each group name goes through LocalizedMetadata.GetLocalizedMetadataFieldGroupItem
            // while the list is built; the match itself compares only field names.
            var metadataFields = _metaDataFile.Elements("group").Select(gr => new { Group = LocalizedMetadata.GetLocalizedMetadataFieldGroupItem(gr.Attribute("name").Value), Fields = gr.Elements("field") }).ToList();
            foreach (var grp in metadataFields)
            {
                selectedField = grp.Fields.Where(f => f.FirstAttribute.Value.Equals(fieldName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (selectedField != null)
                {
                    break;
                }
            }
            if (selectedField == null)
            {
                //Search the field in the default file.
                var defaultMetadataFields = _defaultMetadataFile.Elements("group").Select(gr => new { Group = LocalizedMetadata.GetLocalizedMetadataFieldGroupItem(gr.Attribute("name").Value), Fields = gr.Elements("field") }).ToList();
                foreach (var grp in defaultMetadataFields)
                {
                    selectedField = grp.Fields.Where(f => f.FirstAttribute.Value.Equals(fieldName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (selectedField != null)
                    {
                        break;
                    }
                }
            }
            return selectedField;
        }
        #endregion
        #region ExistField
        /// <summary>
        /// Are there any field with this name?
        /// </summary>
        /// <param name="fieldName">FieldName</param>
        /// <returns></returns>
        public bool ExistField(string fieldName)
        {
            // Same search order as GetField, stopping at the first group holding a field of that
            // name, ignoring case.
            bool found = false;
            var metadataFields = _metaDataFile.Elements("group").Select(gr => new { Group = gr, Fields = gr.Elements("field") }).ToList();
            foreach (var grp in metadataFields)
            {
                found = grp.Fields.Any(f => f.FirstAttribute.Value.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
                if (found)
                {
                    break;
                }
            }
            if (!found)
            {
                //Search the field in the default file.
                var defaultMetadataFields = _defaultMetadataFile.Elements("group").Select(gr => new { Group = gr, Fields = gr.Elements("field") }).ToList();
                foreach (var grp in defaultMetadataFields)
                {
                    found = grp.Fields.Any(f => f.FirstAttribute.Value.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
                    if (found)
                    {
                        break;
                    }
                }
            }

            return found;
        }
        #endregion
        #region CheckUniqueFieldOnGroup
        /// <summary>
        /// Get the List of Fields that they do not exist on other Groups.
        /// </summary>
        public List<string> CheckUniqueFieldsOnGroup()
        {
            // Returns names of fields in the selected group that appear in no other group of
            // either document. A default-document group named like the selected one is skipped as
            // well. Example: group A holds X and Y and group B holds Y, so selecting A gives [X].
            bool sharedWithOtherGroup = false;
            var list_fields = new List<string>();
            var xFields = _metaDataFile.Elements("group").Select(gr => new { Group = gr, Fields = gr.Elements("field") }).ToList();
            var xFields_Default = _defaultMetadataFile.Elements("group").Select(gr => new { Group = gr, Fields = gr.Elements("field") }).ToList();
            // Throws NullReferenceException when SelectedGroup is null or no group in the
            // additional document matches its name.
            var fieldsOnGroup = xFields.Where(f => f.Group.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Fields;
            foreach (var field in fieldsOnGroup)
            {
                // Reset for each field; on a skipped group the flag keeps its previous value,
                // which is false there because a true value has already broken out of the loop.
                sharedWithOtherGroup = false;
                foreach (var item in xFields)
                {
                    if (!item.Group.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        sharedWithOtherGroup = item.Fields.Any(f => f.FirstAttribute.Value.Equals(field.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase));
                    }
                    if (sharedWithOtherGroup)
                    {
                        break;
                    }
                }
                // The default document is consulted only when no other group in the additional
                // document holds the field.
                if (!sharedWithOtherGroup)
                {
                    //Search the field in the default file.
                    foreach (var item in xFields_Default)
                    {
                        if (!item.Group.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase))
                        {
                            sharedWithOtherGroup = item.Fields.Any(f => f.FirstAttribute.Value.Equals(field.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase));
                        }
                        if (sharedWithOtherGroup)
                        {
                            break;
                        }
                    }
                    if (!sharedWithOtherGroup)
                    {
                        list_fields.Add(field.FirstAttribute.Value.ToString());
                    }
                }

            }
            return list_fields;
        }
        #endregion
        #region CheckFieldOnGroup
        /// <summary>
        /// Verify if the selected field exists on any other group
        /// </summary>
        public bool CheckFieldOnGroup()
        {
            // True when a field named like SelectedField sits in any group other than the selected
            // one, in either document; needs both SelectedGroup and SelectedField set.
            bool sharedWithOtherGroup = false;
            var xFields = _metaDataFile.Elements("group").Select(gr => new { Group = gr, Fields = gr.Elements("field") }).ToList();
            var xFields_Default = _defaultMetadataFile.Elements("group").Select(gr => new { Group = gr, Fields = gr.Elements("field") }).ToList();
            foreach (var item in xFields)
            {
                if (!item.Group.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase))
                {
                    sharedWithOtherGroup = item.Fields.Any(f => f.FirstAttribute.Value.Equals(SelectedField.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase));
                }
                if (sharedWithOtherGroup)
                {
                    break;
                }
            }
            // The default document is searched only when the additional document had no match.
            if (!sharedWithOtherGroup)
            {
                //Search the field in the default file.
                foreach (var item in xFields_Default)
                {
                    if (!item.Group.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase))
                    {
                        sharedWithOtherGroup = item.Fields.Any(f => f.FirstAttribute.Value.Equals(SelectedField.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase));
                    }
                    if (sharedWithOtherGroup)
                    {
                        break;
                    }
                }

            }
            return sharedWithOtherGroup;
        }
        #endregion
        #region Delete
        /// <summary>
        ///Delete the selected Group
        /// </summary>
        public void DeleteMetadataGroup()
        {
            // Neither Groups nor SelectedGroup is rebuilt here, so SelectedGroup still refers to
            // the removed element.
            Groups.Remove(SelectedGroup);
            // All groups are detached and the remaining Groups elements re-added. As they have no
            // parent, Add attaches the same instances rather than copies, and the document's group
            // order becomes Groups' sorted order.
            _metaDataFile.Elements("group").Remove();
            foreach (var group in Groups)
            {
                _metaDataFile.Add(group);
            }
        }
        /// <summary>
        /// Remove the Selected Field
        /// </summary>
        public void RemoveMetadataField()
        {
            // Removes from Fields only; UpdateFieldsOnGroup then rewrites the selected group's
            // children from Fields, which is what drops the element from the document.
            Fields.Remove( SelectedField );
            UpdateFieldsOnGroup();
        }
        /// <summary>
        /// Remove the Selected Choice in the "Choices" Section
        /// </summary>
        public void RemoveFieldChoice()
        {
            // Edits only the in-memory list; the stored format changes when ModifyMetadataField
            // joins Choices.
            Choices.Remove(SelectedChoice);
        }
        #endregion


        #region ModifyMetadataField
        /// <summary>
        /// Modify the Name, Type and Choices of the Field
        /// </summary>
        /// <param name="groupName"></param>
        public void ModifyMetadataField(string groupName)
        {
            // Joined like AddMetadataField, so "Red", "Blue" becomes "Red,Blue" and an empty list
            // becomes an empty string.
            string new_choices = string.Empty;
            foreach (var choice in Choices)
            {
                new_choices += choice + ",";
            }
            if (new_choices.Contains(","))
            {
                new_choices = new_choices.Remove(new_choices.LastIndexOf(","), 1);
            }
            bool isChoice = "Choice".Equals(FieldType) || "SingleChoice".Equals(FieldType);
            // IndexOf gives -1 when SelectedField is not in Fields, and the indexer then throws
            // ArgumentOutOfRangeException, so SelectedField must be one of Fields.
            int i = Fields.IndexOf(SelectedField);
            // Fields[i] is the document's own element, so the name and type change in the document
            // immediately.
            Fields[i].FirstAttribute.SetValue(FieldName);
            Fields[i].FirstAttribute.NextAttribute.SetValue(FieldType);
            // The last attribute is taken to be format. Only choice types have their format
            // replaced by the choices.
            if (isChoice)
            {
                Fields[i].LastAttribute.SetValue(new_choices);
            }
            // Rewrites the group's children from Fields, keeping Fields' order.
            UpdateFieldsOnGroup();
            // Reassigning SelectedField by the new name runs UpdateNameAndType and UpdateChoices
            // through OnPropertyChanged, when a handler is attached, reloading Choices from the
            // list just stored.
            SelectedField = Fields.Where(f => f.FirstAttribute.Value.Equals(FieldName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (isChoice)
            {
                // Throws when groupName or the renamed field is not found in the additional
                // document.
                _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(groupName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Elements("field").Where(f => f.FirstAttribute.Value.Equals(SelectedField.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().LastAttribute.SetValue(new_choices);
            }
            // Copies the new list to every same-named field in each group of the additional
            // document; the match uses the new name, so copies still carrying an old name keep
            // their list.
            foreach (var group in _metaDataFile.Elements("group"))
            {
                var itemOnGroup = group.Elements("field").Where(f => f.FirstAttribute.Value.Equals(SelectedField.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (itemOnGroup != null && isChoice)
                {
                    _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(group.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Elements("field").Where(f => f.FirstAttribute.Value.Equals(itemOnGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().LastAttribute.SetValue(new_choices);
                }
            }

            // Same propagation into the default document, so a default field sharing the name gets
            // the edited choices too.
            foreach (var group in _defaultMetadataFile.Elements("group"))
            {
                var itemOnGroup = group.Elements("field").Where(f => f.FirstAttribute.Value.Equals(SelectedField.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                if (itemOnGroup != null && isChoice)
                {
                    _defaultMetadataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(group.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Elements("field").Where(f => f.FirstAttribute.Value.Equals(itemOnGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().LastAttribute.SetValue(new_choices);
                }
            }
            // Reloads Fields for the selected group and leaves SelectedField null.
            RefreshFields();
        }
        #endregion

        #region RenameMetadataGroup
        /// <summary>
        ///Rename the Group Element.
        /// </summary>
        /// <param name="newName"></param>
        public XElement RenameMetadataGroup(string newName)
        {
            // Looks the group up by SelectedGroup's current name; when none matches, nothing is
            // renamed and null is returned.
            var metadata_element_group = _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (metadata_element_group != null)
            {
                // Only the name attribute changes; the group's fields stay attached.
                metadata_element_group.FirstAttribute.SetValue(newName);
            }
            // Re-sorts Groups and clears SelectedGroup; Fields keeps its previous contents,
            // because a null selection does not reload it.
            RefreshGroups();
            return metadata_element_group;
        }
        #endregion

        #region SaveFile
        /// <summary>
        ///Save all the changes made
        /// </summary>
        public void SaveFile()
        {
            try
            {

                // Hands both in-memory documents back to MetaDataStorage, including choice lists
                // copied into the default document.
                _localServer.MetaDataStorage.AdditionalFieldsMetaData = _metaDataFile;
                _localServer.MetaDataStorage.DefaultFieldsMetaData = _defaultMetadataFile;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region OnPropertyChanged

        private void OnPropertyChanged(string name)
        {
            // The side effects below run only when PropertyChanged has a subscriber, and before
            // the event is raised, so handlers see Fields or Choices already reloaded.
            if (PropertyChanged != null)
            {
                if (name.Equals("SelectedGroup") && SelectedGroup != null)
                {
                    // RefreshFields sets SelectedField to null, which re-enters this method but
                    // triggers nothing further because the value is null.
                    RefreshFields();
                }
                if(name.Equals("SelectedField")&& SelectedField!=null)
                {
                    // Name and type first, then the choice list; both read the newly selected
                    // element.
                    UpdateNameAndType();
                    UpdateChoices();
                }
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion

        #region RefreshGroups
        /// <summary>
        /// Refresh the List of Group Elements that exist in the System
        /// </summary>
        private void RefreshGroups()
        {
            this.Groups.Clear();
            // A null SelectedGroup skips RefreshFields, so Fields keeps whatever it last held.
            SelectedGroup = null;
            // Sorted by name with the default culture-aware string comparer; only Groups is
            // ordered, the document keeps its own order.
            var metadataFields = _metaDataFile.Elements("group").Select(gr => new { Group = gr, Fields = gr.Elements("field") }).ToList().OrderBy(f => f.Group.FirstAttribute.Value);
            foreach (var group in metadataFields)
            {
                this.Groups.Add(group.Group);
            }
        }
        #endregion
        #region RefreshFields
        /// <summary>
        /// Refresh the List of Field Elements that exist in the System
        /// </summary>
        public void RefreshFields()
        {
            // Requires a non-null SelectedGroup; fills Fields with the live field elements of
            // every group whose name matches it ignoring case.
            this.Fields.Clear();
            // FieldName, FieldType and Choices keep their last values until a field is selected
            // again.
            SelectedField = null;
            var metadataFields = _metaDataFile.Elements("group").Select(gr => new { Group = gr, Fields = gr.Elements("field") }).ToList();
            foreach (var group in metadataFields)
            {
                if (group.Group.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase))
                {
                    foreach (var field in group.Fields)
                    {
                        this.Fields.Add(field);
                    }
                }
            }
        }
        #endregion
        #region UpdateFieldsOnGroup
        /// <summary>
        /// Replace the fields of the selected group with the current list of fields.
        /// </summary>
        public void UpdateFieldsOnGroup()
        {
            // Any exception, such as NullReferenceException when no group matches SelectedGroup,
            // is caught and dropped; the caller is not told, and a removal already done stays in
            // effect.
            try
            {
                // After this removal the elements in Fields that came from this group have no
                // parent, so Add below re-attaches the same instances; an element still attached
                // elsewhere would be copied instead.
                _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Elements("field").Remove();
                foreach (var field in Fields)
                {
                    _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Add(field);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region CancelChangeOnGroup
        /// <summary>
        /// Cancel the changes done on this specific group.
        /// </summary>
        /// <param name="oldFields">Key is "{marker};{fieldname};{fieldtype}", where a "*" marker re-adds the field to the group; value is the field format</param>
        public void CancelChangeOnGroup(Dictionary<string, string> oldFields)
        {
            try
            {
                // All fields leave the selected group first, so only entries marked "*" come back
                // into it.
                _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Elements("field").Remove();
                foreach (var field in oldFields)
                {
                    string[] split_value = { ";" };
                    // The key needs at least three parts: "*;Color;Choice" with value "Red,Blue"
                    // builds <field name="Color" type="Choice" format="Red,Blue"/>.
                    string[] splitted_value = field.Key.Split(split_value, StringSplitOptions.None);
                    XElement metadata_element = new XElement("field");
                    XAttribute name_attribute = new XAttribute("name", splitted_value[1]);
                    XAttribute type_attribute = new XAttribute("type", splitted_value[2]);
                    XAttribute format_attribute = new XAttribute("format", field.Value);

                    metadata_element.Add(name_attribute);
                    metadata_element.Add(type_attribute);
                    metadata_element.Add(format_attribute);


                    // Any other marker builds the element without attaching it, yet the choice
                    // restoration below still runs for it.
                    if (splitted_value[0].Equals("*"))
                    {
                        _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(SelectedGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Add(metadata_element);
                    }
                    
                    //For choice fields restore the old choices in every group
                    if (type_attribute.Value.Equals("Choice") || type_attribute.Value.Equals("SingleChoice"))
                    {
                        // Matches by name ignoring case in every group, including the element just
                        // re-added, and sets each match's last attribute to the stored list.
                        foreach (var group in _metaDataFile.Elements("group"))
                        {
                            var itemOnGroup = group.Elements("field").Where(f => f.FirstAttribute.Value.Equals(name_attribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if (itemOnGroup != null)
                            {
                                _metaDataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(group.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Elements("field").Where(f => f.FirstAttribute.Value.Equals(itemOnGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().LastAttribute.SetValue(field.Value);
                            }
                        }
                        // The default document is restored the same way, undoing lists that
                        // ModifyMetadataField copied there.
                        foreach (var group in _defaultMetadataFile.Elements("group"))
                        {
                            var itemOnGroup = group.Elements("field").Where(f => f.FirstAttribute.Value.Equals(name_attribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                            if (itemOnGroup != null)
                            {
                                _defaultMetadataFile.Elements("group").Where(f => f.FirstAttribute.Value.Equals(group.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().Elements("field").Where(f => f.FirstAttribute.Value.Equals( itemOnGroup.FirstAttribute.Value, StringComparison.OrdinalIgnoreCase)).FirstOrDefault().LastAttribute.SetValue(field.Value);
                            }
                        }
                    }
                }
                // Clears SelectedGroup, so Fields is not reloaded; an exception from any step,
                // such as a key with fewer than three parts, is caught and dropped, leaving
                // earlier changes in place.
                RefreshGroups();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
