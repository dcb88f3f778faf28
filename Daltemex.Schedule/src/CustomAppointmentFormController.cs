/*
 * Carries an item GUID and item type through an appointment edit form. The constructor copies both
 * from the source appointment's custom fields into editable properties, the form changes those
 * copies, and ApplyCustomFieldsValues writes them back. Beyond the base checks, only a differing
 * GUID marks the appointment as changed.
 */
namespace Daltemex.Schedule {
	public class CustomAppointmentFormController : DevExpress.XtraScheduler.UI.AppointmentFormController {
		private string _editedCopyItemGuid;
		private int _editedItemType;

		public string EditedCopyItemGuid {
			get { return _editedCopyItemGuid; }
			set { _editedCopyItemGuid = value; }
		}

		public int EditedCopyItemType {
			get { return _editedItemType; }
			set { _editedItemType = value; }
		}

		private string SourceItemGuid {
			get {
				// A null or empty stored GUID reads as string.Empty, so the constructor's initial
				// copy is never null.
				if (!string.IsNullOrEmpty((string)SourceAppointment.CustomFields["ItemGuid"]))
					return (string)SourceAppointment.CustomFields["ItemGuid"];
				return string.Empty;
			}
			set { SourceAppointment.CustomFields["ItemGuid"] = value; }
		}

		private int SourceItemType {
			get {
				if (SourceAppointment.CustomFields["ItemType"] != null)
					return (int)SourceAppointment.CustomFields["ItemType"];
				// An absent ItemType field reads as 1, and the constructor copies that default as
				// the edited type.
				return 1;
			}
			set { SourceAppointment.CustomFields["ItemType"] = value; }
		}

		public CustomAppointmentFormController(DevExpress.XtraScheduler.SchedulerControl control, DevExpress.XtraScheduler.Appointment apt) : base(control, apt) {
			EditedCopyItemGuid = SourceItemGuid;
			EditedCopyItemType = SourceItemType;
		}

		public override bool IsAppointmentChanged() {
			if (base.IsAppointmentChanged())
				return true;
			return SourceItemGuid != EditedCopyItemGuid;
		}

		protected override void ApplyCustomFieldsValues() {
			SourceItemGuid = EditedCopyItemGuid;
			SourceItemType = EditedCopyItemType;
		}
	}
}
