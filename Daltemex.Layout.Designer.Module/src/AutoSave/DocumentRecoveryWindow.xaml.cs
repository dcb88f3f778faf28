/*
 * Dialog that lists recovered documents from an IDocumentRecovery and lets the user recover or
 * delete the selected ones. The constructor binds the grid to the recovery's RecoveredDocuments
 * and keeps the AreRecoveredDocumentsSelected dependency property in step with the grid selection.
 * Recovering hands each selected document to the supplied function and removes it from the
 * recovery only when that function returns true. Deleting removes every selected document. Either
 * action closes the dialog with a true result once no recovered documents remain, and the close
 * button does so at any time.
 */
namespace Daltemex.Presentation.Design.AutoSave
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    using Daltemex.AutoSave;
    using Daltemex.Controls.StandardGrid;
    using Daltemex.Common;

    public partial class DocumentRecoveryWindow : Window
    {
        #region Public Properties
        
        public IDocumentRecovery DocumentRecovery { get; private set; }
        
        /// <summary>
        /// This is called once per selected document. Returning true means recovery succeeded, so
        /// the document is removed from the list; false leaves it listed for another attempt.
        /// </summary>
        public Func<RecoveredDocument, bool> RecoverDocumentFunction { get; private set; }
        
        #endregion // Public Properties

        #region Public Dependency Properties

        /// <summary>
        /// It defaults to false, so the property reads false until the grid first raises a
        /// selection change.
        /// </summary>
        public static readonly DependencyProperty AreRecoveredDocumentsSelectedProperty
                    = DependencyProperty.Register(
                        "AreRecoveredDocumentsSelected",
                        typeof(bool),
                        typeof(DocumentRecoveryWindow),
                        new UIPropertyMetadata(false));

        #endregion // Public Dependency Properties

        #region Public Properties
        
        public bool AreRecoveredDocumentsSelected
        {
            get { return (bool)GetValue(AreRecoveredDocumentsSelectedProperty); }
            set { SetValue(AreRecoveredDocumentsSelectedProperty, value); }
        }
        
        #endregion // Public Properties

        #region Construction
        
        public DocumentRecoveryWindow(IDocumentRecovery documentRecovery, Func<RecoveredDocument, bool> recoverDocumentFunction)
        {
            if (documentRecovery == null)
            {
                throw new ArgumentNullException("documentRecovery");
            }
            if (recoverDocumentFunction == null)
            {
                throw new ArgumentNullException("recoverDocumentAction");
            }
            
            InitializeComponent();
            
            this.DocumentRecovery = documentRecovery;
            this.RecoverDocumentFunction = recoverDocumentFunction;
            this._RecoveredDocumentsGrid.ItemSource = documentRecovery.RecoveredDocuments;
            this._RecoveredDocumentsGrid.GridSelectionChanged += this._RecoveredDocumentsGrid_GridSelectionChanged;
        }
        
        #endregion // Construction

        #region Events
        
        private void _RecoveredDocumentsGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The value is recomputed from the grid on every change rather than toggled. For
            // example, deselecting the last of two selected items gives Count 0 and so false.
            this.AreRecoveredDocumentsSelected = this._RecoveredDocumentsGrid.SelectedItems.Count > 0;
        }
        
        /// <summary>
        /// Closing here with DialogResult true reports success to the ShowDialog caller even if
        /// documents remain unrecovered.
        /// </summary>
        private void _CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            
            this.Close();
        }
        
        private void _RecoverSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            // Selected documents are first copied into a separate list, so the loop below does not
            // walk the grid's selection while documents are being removed. Items that are not
            // RecoveredDocument are skipped.
            var selectedItems = new List<RecoveredDocument>();
            foreach (var item in this._RecoveredDocumentsGrid.SelectedItems)
            {
                if (item is RecoveredDocument)
                {
                    selectedItems.Add((RecoveredDocument)item);
                }
            }
            foreach (var selectedItem in selectedItems)
            {
                // A document whose recovery returns false stays in the recovery list, which keeps
                // the window open with that document still shown.
                if (this.RecoverDocumentFunction(selectedItem))
                {
                    this.DocumentRecovery.RemoveRecoveredDocument(selectedItem);
                    
                }
            }
            
            // The dialog closes only after every recovered document has been handled. With three
            // listed and two recovered, Count is 1 and the window stays open.
            if (this.DocumentRecovery.RecoveredDocuments.Count == 0)
            {
                this.DialogResult = true;
                
                this.Close();
            }
        }
        
        private void _DeleteSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            // This uses the same filtering copy as recovery, but every selected document is
            // removed without calling the recover function, so it is discarded.
            var selectedItems = new List<RecoveredDocument>();
            foreach (var item in this._RecoveredDocumentsGrid.SelectedItems)
            {
                if (item is RecoveredDocument)
                {
                    selectedItems.Add((RecoveredDocument)item);
                }
            }
            foreach (var selectedItem in selectedItems)
            {
                this.DocumentRecovery.RemoveRecoveredDocument(selectedItem);
            }
            
            if (this.DocumentRecovery.RecoveredDocuments.Count == 0)
            {
                this.DialogResult = true;
                
                this.Close();
            }
        }
        
        /// <summary>
        /// The chrome adjustments are applied when the window loads, after InitializeComponent has
        /// built it.
        /// </summary>
        private void _AutoSaveWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);            
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }
        
        #endregion // Events
    }
}
