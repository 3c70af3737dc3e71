/*
 * Wraps one contact COM object (IContact) from the PIM store, exposes its fields as .NET
 * properties and can write them out as a vCard file. Each instance holds a single COM reference in
 * the contact field. That reference comes from one of three places: a new store item, a lookup by
 * ItemId, or an IContact the caller already holds. Every getter and setter forwards to that
 * reference, and setters push the value to the COM item before raising the matching Changed event;
 * every property except BodyInk has such an event. Update calls the COM Save only when the contact
 * is flagged as added. Dispose and Delete release the reference and null the field, so any later
 * property or method call on the instance fails.
 */
using System;
using System.IO;
using InTheHand.Runtime.InteropServices;
using InTheHand.WindowsCE;
using InTheHand.PimStore;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Adds the contact-specific fields to PimItem. The base class reaches the wrapped COM object
    /// through ComItem and its object identifier through GetOid.
    /// </summary>
    public class Contact : PimItem, IDisposable
    {

        #region Constructors

        /// <summary>
        /// Creates a new contact that is not yet in the store. The chained constructor receives
        /// Utilities.PoomStore.Contacts and runs before this body. This body then sets isAdded to
        /// false, so Update skips the COM Save for this instance and only base.Update runs.
        /// </summary>
        public Contact()
            : this(Utilities.PoomStore.Contacts)
        {
            isAdded = false;
            addedRefCount = true;
        }

        /// <summary>
        /// Wraps an existing store item found by its ItemId. A missing item and an item of another
        /// type both end in the same ArgumentException, so callers cannot tell the two cases apart
        /// from the exception. Both flags are set before the lookup.
        /// </summary>
        public Contact(ItemId itemId)
        {
            addedRefCount = true;
            isAdded = true;
            // itemId.poomId is read without a check, so a null itemId ends in a
            // NullReferenceException rather than an ArgumentException.
            object item = Utilities.PoomStore.GetItemFromOid(itemId.poomId);
            if (item == null)
            {
                throw new ArgumentException("Item referred to by ItemId is not a Contact");
            }
            // Testing with 'is' before the cast turns a non-contact item into an ArgumentException
            // instead of an InvalidCastException from the cast.
            if (item is IContact)
            {
                contact = (IContact)item;
            }
            else
            {
                throw new ArgumentException("Item referred to by ItemId is not a Contact");
            }
        }

        /// <summary>
        /// Wraps an IContact the caller already holds, such as the result of Copy. isAdded and
        /// addedRefCount are not assigned here, so they keep whatever values the base class leaves
        /// them. The new instance releases this reference in Dispose, so the caller should not
        /// release it separately.
        /// </summary>
        internal Contact(IContact pIContact)
        {
            contact = pIContact;
        }

        /// <summary>
        /// Creates a new contact item meant for the given folder. base(folder) runs before the
        /// checks below. The COM item is created only after both checks pass, so a rejected folder
        /// leaves no new store item behind.
        /// </summary>
        internal Contact(Folder folder)
            : base(folder)
        {

            if (folder == null)
            {
                throw new ArgumentNullException("folder",
                    "This parameter should not be null");
            }
            // Only a folder whose folderType is FolderType.Contact is accepted. Any other folder
            // type throws before CreateItem is called.
            if (folder.folderType != FolderType.Contact)
            {
                throw new ArgumentException(
                    "Cannot create a contact in a non-contact folder", "folder");
            }

            // CreateItem returns a plain object, so the result is cast to IContact. This relies on
            // ItemType.Contact producing an item that implements it.
            contact = (IContact)Utilities.PoomStore.CreateItem(ItemType.Contact);
        }

        #endregion
        
        #region IDisposable Members

        /// <summary>
        /// Releases the COM reference at most once. After the first call contact is null, so later
        /// calls skip both ReleaseComObject and base.Dispose. Because base.Dispose sits inside the
        /// null check, it is reached only while a reference is still held.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (contact != null)
            {
                Marshal2.ReleaseComObject(contact);
                // Nulling the field after the release makes any later property access fail with a
                // NullReferenceException. Without it, later calls would reach a COM object this
                // instance has already released.
                contact = null;
                base.Dispose(disposing);
            }
        }

        #endregion

        /// <summary>
        /// The one COM reference every property, event setter and method here reads or writes. It
        /// is null after Dispose or Delete.
        /// </summary>
        internal IContact contact;

        /// <summary>
        /// Exposes contact, typed as object, to PimItem members that operate on the underlying COM
        /// item.
        /// </summary>
        internal override object ComItem
        {
            get { return contact; }
        }

        #region Properties

        #region FirstName
        /// <summary>
        /// Every string property below follows this pattern. The getter reads through a get_ method
        /// with an out parameter and returns whatever the COM layer hands back. The setter writes
        /// through put_ and then raises its own Changed event.
        /// </summary>
        public string FirstName
        {

    		
            get
            {
                string returnvalue;
                contact.get_FirstName(out returnvalue);
                return returnvalue;
            }

    		
            set
            {
                // If put_FirstName throws, the event below is not raised. After every successful
                // write the event fires, even when the new value equals the old one, because
                // nothing compares them.
                contact.put_FirstName(value);
                if (FirstNameChanged != null)
                {
                    FirstNameChanged(this, EventArgs.Empty);
                }
            }
        }
        
        /// <summary>
        /// Handlers receive EventArgs.Empty and no old or new value, so a handler that needs the
        /// value reads FirstName again.
        /// </summary>
        public event EventHandler FirstNameChanged;
        
		#endregion
		
        #region MiddleName
        /// <summary>
        /// SaveAs does not export this value; the N line there carries only LastName and FirstName.
        /// </summary>
        public string MiddleName
        {
            get
            {
                string returnvalue;
                contact.get_MiddleName(out returnvalue);
                return returnvalue;
            }
            set
            {
                contact.put_MiddleName(value);
                if (MiddleNameChanged != null)
                {
                    MiddleNameChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler MiddleNameChanged;
		
		#endregion
        #region LastName
        /// <summary>
        /// SaveAs writes this as the first component of the N line. For example, LastName "Smith"
        /// and FirstName "Ann" give "N:Smith;Ann".
        /// </summary>
        public string LastName
        {
    		
            get
            {
                string returnvalue;
                contact.get_LastName(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_LastName(value);
                if (LastNameChanged != null)
                {
                    LastNameChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler LastNameChanged;
		
		#endregion
        #region Suffix
        /// <summary>
        /// Kept only in the store; SaveAs writes no suffix.
        /// </summary>
        public string Suffix
        {
    		
            get
            {
                string returnvalue;
                contact.get_Suffix(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Suffix(value);
                if (SuffixChanged != null)
                {
                    SuffixChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler SuffixChanged;
		
		#endregion
        #region Title
        public string Title
        {
    		
            get
            {
                string returnvalue;
                contact.get_Title(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Title(value);
                if (TitleChanged != null)
                {
                    TitleChanged(this, EventArgs.Empty);
                }
            }
        }
          
        public event EventHandler TitleChanged;
		
		#endregion
        #region YomiFirstName
        /// <summary>
        /// Like YomiLastName and YomiCompanyName, this value is read and written only through the
        /// COM item and is not exported by SaveAs.
        /// </summary>
        public string YomiFirstName
        {
    		
            get
            {
                string returnvalue;
                contact.get_YomiFirstName(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_YomiFirstName(value);
                if (YomiFirstNameChanged != null)
                {
                    YomiFirstNameChanged(this, EventArgs.Empty);
                }
            }
        }
       
        public event EventHandler YomiFirstNameChanged;
		
		#endregion
        #region YomiLastName
        public string YomiLastName
        {
    		
            get
            {
                string returnvalue;
                contact.get_YomiLastName(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_YomiLastName(value);
                if (YomiLastNameChanged != null)
                {
                    YomiLastNameChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler YomiLastNameChanged;
		
		#endregion
        #region FileAs
        /// <summary>
        /// SaveAs always writes this as the FN line, even when it is empty, and ToString returns
        /// it.
        /// </summary>
        public string FileAs
        {
    		
            get
            {
                string returnvalue;
                contact.get_FileAs(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_FileAs(value);
                if (FileAsChanged != null)
                {
                    FileAsChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler FileAsChanged;
		
		#endregion
        #region JobTitle
        /// <summary>
        /// SaveAs emits a TITLE line only when this is not the empty string.
        /// </summary>
        public string JobTitle
        {
    		
            get
            {
                string returnvalue;
                contact.get_JobTitle(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_JobTitle(value);
                if (JobTitleChanged != null)
                {
                    JobTitleChanged(this, EventArgs.Empty);
                }
            }
        }
 
        public event EventHandler JobTitleChanged;
		
		#endregion
        #region CompanyName
        /// <summary>
        /// SaveAs writes ORG as "CompanyName;Department" when either one is non-empty. For example,
        /// "Contoso" with an empty department gives "ORG:Contoso;".
        /// </summary>
        public string CompanyName
        {
    		
            get
            {
                string returnvalue;
                contact.get_CompanyName(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_CompanyName(value);
                if (CompanyNameChanged != null)
                {
                    CompanyNameChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler CompanyNameChanged;
		
		#endregion
        #region YomiCompanyName
        public string YomiCompanyName
        {
    		
            get
            {
                string returnvalue;
                contact.get_YomiCompanyName(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_YomiCompanyName(value);
                if (YomiCompanyNameChanged != null)
                {
                    YomiCompanyNameChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler YomiCompanyNameChanged;
		
		#endregion
        #region Department
        /// <summary>
        /// Second component of the ORG line written by SaveAs.
        /// </summary>
        public string Department
        {
    		
            get
            {
                string returnvalue;
                contact.get_Department(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Department(value);
                if (DepartmentChanged != null)
                {
                    DepartmentChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler DepartmentChanged;
		
		#endregion
        #region OfficeLocation
        /// <summary>
        /// SaveAs uses this as the extended-address component of ADR;WORK and as the first line of
        /// the work LABEL. A non-empty value alone is enough to trigger the work address block.
        /// </summary>
        public string OfficeLocation
        {
    		
            get
            {
                string returnvalue;
                contact.get_OfficeLocation(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_OfficeLocation(value);
                if (OfficeLocationChanged != null)
                {
                    OfficeLocationChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler OfficeLocationChanged;
		
		#endregion
        #region Spouse
        /// <summary>
        /// Like Children, this is stored only through the COM item and has no vCard line in SaveAs.
        /// </summary>
        public string Spouse
        {
    		
            get
            {
                string returnvalue;
                contact.get_Spouse(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Spouse(value);
                if (SpouseChanged != null)
                {
                    SpouseChanged(this, EventArgs.Empty);
                }
            }
        }
 
        public event EventHandler SpouseChanged;
		#endregion
        #region Children
        public string Children
        {
    		
            get
            {
                string returnvalue;
                contact.get_Children(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Children(value);
                if (ChildrenChanged != null)
                {
                    ChildrenChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler ChildrenChanged;
		
		#endregion
        #region BusinessTelephoneNumber
        /// <summary>
        /// SaveAs writes both this and Business2TelephoneNumber as TEL;WORK;VOICE, so the file does
        /// not record which of the two a number came from.
        /// </summary>
        public string BusinessTelephoneNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_BusinessTelephoneNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_BusinessTelephoneNumber(value);
                if (BusinessTelephoneNumberChanged != null)
                {
                    BusinessTelephoneNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler BusinessTelephoneNumberChanged;
		
		#endregion
        #region Business2TelephoneNumber
        public string Business2TelephoneNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_Business2TelephoneNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Business2TelephoneNumber(value);
                if (Business2TelephoneNumberChanged != null)
                {
                    Business2TelephoneNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler Business2TelephoneNumberChanged;
		
		#endregion
        #region BusinessFaxNumber
        /// <summary>
        /// Exported as TEL;WORK;FAX when non-empty.
        /// </summary>
        public string BusinessFaxNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_BusinessFaxNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_BusinessFaxNumber(value);
                if (BusinessFaxNumberChanged != null)
                {
                    BusinessFaxNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler BusinessFaxNumberChanged;
		
		#endregion
        #region CarTelephoneNumber
        /// <summary>
        /// Exported as TEL;CAR;VOICE when non-empty.
        /// </summary>
        public string CarTelephoneNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_CarTelephoneNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_CarTelephoneNumber(value);
                if (CarTelephoneNumberChanged != null)
                {
                    CarTelephoneNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler CarTelephoneNumberChanged;
		

		#endregion
        #region HomeTelephoneNumber
        /// <summary>
        /// Exported as TEL;HOME;VOICE. Home2TelephoneNumber uses the same tag and is written later
        /// in the file.
        /// </summary>
        public string HomeTelephoneNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_HomeTelephoneNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_HomeTelephoneNumber(value);
                if (HomeTelephoneNumberChanged != null)
                {
                    HomeTelephoneNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler HomeTelephoneNumberChanged;
		
		#endregion
        #region Home2TelephoneNumber
        public string Home2TelephoneNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_Home2TelephoneNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Home2TelephoneNumber(value);
                if (Home2TelephoneNumberChanged != null)
                {
                    Home2TelephoneNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler Home2TelephoneNumberChanged;
		
		#endregion
        #region HomeFaxNumber
        /// <summary>
        /// Exported as TEL;HOME;FAX when non-empty.
        /// </summary>
        public string HomeFaxNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_HomeFaxNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_HomeFaxNumber(value);
                if (HomeFaxNumberChanged != null)
                {
                    HomeFaxNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler HomeFaxNumberChanged;
        
		#endregion
        #region PagerNumber
        /// <summary>
        /// Exported with the type written exactly as "Pager" in TEL;Pager;VOICE.
        /// </summary>
        public string PagerNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_PagerNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_PagerNumber(value);
                if (PagerNumberChanged != null)
                {
                    PagerNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler PagerNumberChanged;
		
		#endregion
        #region AssistantTelephoneNumber
        /// <summary>
        /// Like RadioTelephoneNumber and AssistantName, this is not exported by SaveAs.
        /// </summary>
        public string AssistantTelephoneNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_AssistantTelephoneNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_AssistantTelephoneNumber(value);
                if (AssistantTelephoneNumberChanged != null)
                {
                    AssistantTelephoneNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler AssistantTelephoneNumberChanged;
		
		#endregion
        #region RadioTelephoneNumber
        public string RadioTelephoneNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_RadioTelephoneNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_RadioTelephoneNumber(value);
                if (RadioTelephoneNumberChanged != null)
                {
                    RadioTelephoneNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler RadioTelephoneNumberChanged;
		
		#endregion
        #region AssistantName
        public string AssistantName
        {
    		
            get
            {
                string returnvalue;
                contact.get_AssistantName(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_AssistantName(value);
                if (AssistantNameChanged != null)
                {
                    AssistantNameChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler AssistantNameChanged;

		#endregion
        #region Body
        /// <summary>
        /// SaveAs writes a non-empty body as a NOTE line encoded through
        /// Utilities.QuotedPrintableEncode. This lets line breaks inside the text fit on one vCard
        /// line.
        /// </summary>
        public string Body
        {
    		
            get
            {
                string returnvalue;
                contact.get_Body(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Body(value);
                if (BodyChanged != null)
                {
                    BodyChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler BodyChanged;
		
		#endregion
        #region Categories
        /// <summary>
        /// Handled as one string; this code neither splits it nor validates it.
        /// </summary>
        public string Categories
        {
    		
            get
            {
                string returnvalue;
                contact.get_Categories(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Categories(value);
                if (CategoriesChanged != null)
                {
                    CategoriesChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler CategoriesChanged;
		
		#endregion
        #region Email1Address
        /// <summary>
        /// The only e-mail address SaveAs exports, tagged EMAIL;PREF;INTERNET.
        /// </summary>
        public string Email1Address
        {
    		
            get
            {
                string returnvalue;
                contact.get_Email1Address(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Email1Address(value);
                if (Email1AddressChanged != null)
                {
                    Email1AddressChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler Email1AddressChanged;
		
		#endregion
        #region Email2Address
        /// <summary>
        /// Email2Address and Email3Address are read and written here but never appear in the vCard.
        /// </summary>
        public string Email2Address
        {
    		
            get
            {
                string returnvalue;
                contact.get_Email2Address(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Email2Address(value);
                if (Email2AddressChanged != null)
                {
                    Email2AddressChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler Email2AddressChanged;
		
		#endregion
        #region Email3Address
        public string Email3Address
        {
    		
            get
            {
                string returnvalue;
                contact.get_Email3Address(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_Email3Address(value);
                if (Email3AddressChanged != null)
                {
                    Email3AddressChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler Email3AddressChanged;
		
		#endregion
        #region HomeAddressStreet
        /// <summary>
        /// The five HomeAddress properties together decide whether SaveAs writes the ADR;HOME and
        /// LABEL;HOME lines. Any one of them being non-empty is enough.
        /// </summary>
        public string HomeAddressStreet
        {
    		
            get
            {
                string returnvalue;
                contact.get_HomeAddressStreet(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_HomeAddressStreet(value);
                if (HomeAddressStreetChanged != null)
                {
                    HomeAddressStreetChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler HomeAddressStreetChanged;
		
		#endregion
        #region HomeAddressCity
        public string HomeAddressCity
        {
    		
            get
            {
                string returnvalue;
                contact.get_HomeAddressCity(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_HomeAddressCity(value);
                if (HomeAddressCityChanged != null)
                {
                    HomeAddressCityChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler HomeAddressCityChanged;
		
		#endregion
        #region HomeAddressState
        public string HomeAddressState
        {
    		
            get
            {
                string returnvalue;
                contact.get_HomeAddressState(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_HomeAddressState(value);
                if (HomeAddressStateChanged != null)
                {
                    HomeAddressStateChanged(this, EventArgs.Empty);
                }
            }
        }
 
        public event EventHandler HomeAddressStateChanged;
		
		#endregion
        #region HomeAddressPostalCode
        public string HomeAddressPostalCode
        {
    		
            get
            {
                string returnvalue;
                contact.get_HomeAddressPostalCode(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_HomeAddressPostalCode(value);
                if (HomeAddressPostalCodeChanged != null)
                {
                    HomeAddressPostalCodeChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler HomeAddressPostalCodeChanged;
		
		#endregion
        #region HomeAddressCountry
        public string HomeAddressCountry
        {
    		
            get
            {
                string returnvalue;
                contact.get_HomeAddressCountry(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_HomeAddressCountry(value);
                if (HomeAddressCountryChanged != null)
                {
                    HomeAddressCountryChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler HomeAddressCountryChanged;
		
		#endregion
        #region BusinessAddressStreet
        /// <summary>
        /// The BusinessAddress properties, together with OfficeLocation, feed the ADR;WORK and
        /// LABEL;WORK lines in SaveAs.
        /// </summary>
        public string BusinessAddressStreet
        {
    		
            get
            {
                string returnvalue;
                contact.get_BusinessAddressStreet(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_BusinessAddressStreet(value);
                if (BusinessAddressStreetChanged != null)
                {
                    BusinessAddressStreetChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler BusinessAddressStreetChanged;
		
		#endregion
        #region BusinessAddressCity
        public string BusinessAddressCity
        {
    		
            get
            {
                string returnvalue;
                contact.get_BusinessAddressCity(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_BusinessAddressCity(value);
                if (BusinessAddressCityChanged != null)
                {
                    BusinessAddressCityChanged(this, EventArgs.Empty);
                }
            }
        }
   
        public event EventHandler BusinessAddressCityChanged;
		
		#endregion
        #region BusinessAddressState
        public string BusinessAddressState
        {
    		
            get
            {
                string returnvalue;
                contact.get_BusinessAddressState(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_BusinessAddressState(value);
                if (BusinessAddressStateChanged != null)
                {
                    BusinessAddressStateChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler BusinessAddressStateChanged;
		
		#endregion
        #region BusinessAddressPostalCode
        public string BusinessAddressPostalCode
        {
    		
            get
            {
                string returnvalue;
                contact.get_BusinessAddressPostalCode(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_BusinessAddressPostalCode(value);
                if (BusinessAddressPostalCodeChanged != null)
                {
                    BusinessAddressPostalCodeChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler BusinessAddressPostalCodeChanged;
		
		#endregion
        #region BusinessAddressCountry
        public string BusinessAddressCountry
        {
    		
            get
            {
                string returnvalue;
                contact.get_BusinessAddressCountry(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_BusinessAddressCountry(value);
                if (BusinessAddressCountryChanged != null)
                {
                    BusinessAddressCountryChanged(this, EventArgs.Empty);
                }
            }
        }
       
        public event EventHandler BusinessAddressCountryChanged;
		
		#endregion
        #region OtherAddressStreet
        /// <summary>
        /// None of the OtherAddress properties is exported by SaveAs.
        /// </summary>
        public string OtherAddressStreet
        {
    		
            get
            {
                string returnvalue;
                contact.get_OtherAddressStreet(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_OtherAddressStreet(value);
                if (OtherAddressStreetChanged != null)
                {
                    OtherAddressStreetChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler OtherAddressStreetChanged;
		
		#endregion
        #region OtherAddressCity
        public string OtherAddressCity
        {
    		
            get
            {
                string returnvalue;
                contact.get_OtherAddressCity(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_OtherAddressCity(value);
                if (OtherAddressCityChanged != null)
                {
                    OtherAddressCityChanged(this, EventArgs.Empty);
                }
            }
        }
    
        public event EventHandler OtherAddressCityChanged;
		
		#endregion
        #region OtherAddressState
        public string OtherAddressState
        {
    		
            get
            {
                string returnvalue;
                contact.get_OtherAddressState(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_OtherAddressState(value);
                if (OtherAddressStateChanged != null)
                {
                    OtherAddressStateChanged(this, EventArgs.Empty);
                }
            }
        }
 
        public event EventHandler OtherAddressStateChanged;
		
		#endregion
        #region OtherAddressPostalCode
        public string OtherAddressPostalCode
        {
    		
            get
            {
                string returnvalue;
                contact.get_OtherAddressPostalCode(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_OtherAddressPostalCode(value);
                if (OtherAddressPostalCodeChanged != null)
                {
                    OtherAddressPostalCodeChanged(this, EventArgs.Empty);
                }
            }
        }
       
        public event EventHandler OtherAddressPostalCodeChanged;
		
		#endregion
        #region OtherAddressCountry
        public string OtherAddressCountry
        {
    		
            get
            {
                string returnvalue;
                contact.get_OtherAddressCountry(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_OtherAddressCountry(value);
                if (OtherAddressCountryChanged != null)
                {
                    OtherAddressCountryChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler OtherAddressCountryChanged;
		
		#endregion
        #region Anniversary
        /// <summary>
        /// Returns DateTime.MinValue when the store holds no anniversary, so callers compare
        /// against MinValue rather than against a store-specific value.
        /// </summary>
        public DateTime Anniversary
        {
            get
            {
                DateTime returnvalue;
                contact.get_Anniversary(out returnvalue);
                
                // OutlookDateTime.None is the value the COM layer reports for an unset date. It is
                // compared here and replaced before it reaches callers.
                if (returnvalue == OutlookDateTime.None)
                    return DateTime.MinValue;
                else return returnvalue;
            }
            // The value is passed to the COM item unchanged; this setter does not map
            // DateTime.MinValue back to OutlookDateTime.None.
            set
            {
                contact.put_Anniversary(value);
                if (AnniversaryChanged != null)
                {
                    AnniversaryChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler AnniversaryChanged;
		
		#endregion
        #region Birthday
        /// <summary>
        /// Uses the same unset-date mapping as Anniversary. SaveAs relies on it, writing BDAY only
        /// when the result is not DateTime.MinValue.
        /// </summary>
        public DateTime Birthday
        {
            get
            {
                DateTime returnvalue;
                contact.get_Birthday(out returnvalue);
                 if (returnvalue == OutlookDateTime.None)
                     return DateTime.MinValue;
                else return returnvalue;
            }
            set
            {
                contact.put_Birthday(value);
                if (BirthdayChanged != null)
                {
                    BirthdayChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler BirthdayChanged;
		
		#endregion
        #region MobileTelephoneNumber
        /// <summary>
        /// Exported as TEL;CELL;VOICE when non-empty.
        /// </summary>
        public string MobileTelephoneNumber
        {
    		
            get
            {
                string returnvalue;
                contact.get_MobileTelephoneNumber(out returnvalue);
                return returnvalue;
            }
    		
            set
            {
                contact.put_MobileTelephoneNumber(value);
                if (MobileTelephoneNumberChanged != null)
                {
                    MobileTelephoneNumberChanged(this, EventArgs.Empty);
                }
            }
        }
        
        public event EventHandler MobileTelephoneNumberChanged;
		
		#endregion
		#region WebPage
        /// <summary>
        /// The store keeps the web page as a string, and this property converts it to a Uri on
        /// every read. An empty or unparsable value yields null, never an exception.
        /// </summary>
        public Uri WebPage
        {
            get
            {
                string webPage;
                contact.get_WebPage(out webPage);

                // A null and an empty stored string are treated alike: both mean no web page.
                if (InTheHand.String2.IsNullOrEmpty(webPage))
                {
                    return null;
                }
                else
                {
                    if (webPage.IndexOf("://") != -1)
                    {
                        try
                        {
                            return new Uri(webPage);
                        }
                        catch { return null; }
                    }
                    else
                    {
                        try
                        {
                            return new Uri("http://" + webPage);
                        }
                        catch { return null; }
                    }
                }
            }
            set
            {
                if (value == null)
                {
                    // Writing the empty string for null means the getter afterwards returns null
                    // again, so a null assignment round-trips.
                    contact.put_WebPage("");
                }
                else
                {
                    contact.put_WebPage(value.ToString());
                }
                if (WebPageChanged != null)
                {
                    WebPageChanged(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler WebPageChanged;
		#endregion
        #region BodyInk
        /// <summary>
        /// Exchanges the ink body as a CEBlob with the COM item. Unlike the other properties, it
        /// raises no Changed event when set.
        /// </summary>
        public byte[] BodyInk
        {
            get
            {
                CEBlob returnvalue;
                contact.get_BodyInk(out returnvalue);
                // The blob's bytes are copied into a managed array before Free runs, so the
                // returned array stays valid after the native buffer is released.
                byte[] rtnArray = returnvalue.ToByteArray();
                returnvalue.Free();
                return rtnArray;
            }
            set 
            {
                // The native blob built from value is owned by this setter. The finally block
                // frees it whether or not put_BodyInk succeeds.
                CEBlob newInk = CEBlob.FromByteArray(value);
                try
                {
                    contact.put_BodyInk(ref newInk);
                }
                finally
                {
                    newInk.Free();
                }
            }
        }
		#endregion
		#endregion

        #region Private Members
        /// <summary>
        /// Reads the COM item's object identifier through an out parameter; the base class calls
        /// this through the override.
        /// </summary>
        internal override int GetOid()
        {
            int rtn;
            contact.get_Oid(out rtn);
            return rtn;
        }
        #endregion
        
        #region Public Methods

        /// <summary>
        /// For a contact flagged as added, the COM item is saved first and then base.Update runs. A
        /// new contact created through the parameterless constructor only runs base.Update.
        /// </summary>
        public override void Update()
        {
            if (isAdded) contact.Save();
            base.Update();
        }

        /// <summary>
        /// Removes the item from the store and then disposes this wrapper. After this call contact
        /// is null, so any further use of the instance throws.
        /// </summary>
        public override void Delete()
        {
            contact.Delete();
            Dispose();
        }

        /// <summary>
        /// Asks the COM item for a copy and wraps it in a new Contact, or returns null when no copy
        /// comes back. The caller owns the returned instance and should Dispose it.
        /// </summary>
        public Contact Copy()
        {
            IContact copiedObject;
            contact.Copy(out copiedObject);
            if (copiedObject != null)
            {
                return new Contact(copiedObject);
            }
            else return null;
        }

        /// <summary>
        /// When Utilities.IsMagneto is true, the item is shown through GetItem(contact).Display
        /// with IntPtr.Zero. Otherwise IContact's own Display method is used.
        /// </summary>
        internal override void Display()
        {
            if (Utilities.IsMagneto)
            {
                GetItem(contact).Display(IntPtr.Zero);
            }
            else
            {
                contact.Display();
            }
        }

        /// <summary>
        /// Writes the contact as a vCard 2.1 file at path. Each property it reads is a separate COM
        /// call, and fields are written in a fixed order. Empty-string fields are mostly skipped,
        /// though N and FN are always written.
        /// </summary>
        public void SaveAs(string path)
        {
            // Refuses to overwrite an existing file and throws IOException with the path in the
            // message.
            if (File.Exists(path))
            {
                throw new IOException("File already exists: " + path);
            }

            // StreamWriter opened on a path uses its default UTF-8 encoding. The writer is closed
            // only at the end of this method.
            StreamWriter sw = new StreamWriter(path);
            // The literal already contains a CRLF, so this single WriteLine produces both the
            // BEGIN:VCARD and the VERSION:2.1 lines.
            sw.WriteLine("BEGIN:VCARD\r\nVERSION:2.1");
            sw.WriteLine("N:" + this.LastName + ";" + this.FirstName);
            sw.WriteLine("FN:" + this.FileAs);
            // The single '|' evaluates both operands, so CompanyName and Department are both read
            // from the COM item even when the first is already non-empty.
            if (this.CompanyName != "" | this.Department != "")
                sw.WriteLine("ORG:" + this.CompanyName + ";" + this.Department);
            if (this.JobTitle != "")
                sw.WriteLine("TITLE:" + this.JobTitle);
            if (this.Body != "")
                sw.WriteLine("NOTE;ENCODING=QUOTED-PRINTABLE:" +
                    Utilities.QuotedPrintableEncode(this.Body));
            if (this.BusinessTelephoneNumber != "")
                sw.WriteLine("TEL;WORK;VOICE:" + this.BusinessTelephoneNumber);
            if (this.Business2TelephoneNumber != "")
                sw.WriteLine("TEL;WORK;VOICE:" + this.Business2TelephoneNumber);
            if (this.HomeTelephoneNumber != "")
                sw.WriteLine("TEL;HOME;VOICE:" + this.HomeTelephoneNumber);
            if (this.MobileTelephoneNumber != "")
                sw.WriteLine("TEL;CELL;VOICE:" + this.MobileTelephoneNumber);
            if (this.CarTelephoneNumber != "")
                sw.WriteLine("TEL;CAR;VOICE:" + this.CarTelephoneNumber);
            if (this.PagerNumber != "")
                sw.WriteLine("TEL;Pager;VOICE:" + this.PagerNumber);
            if (this.BusinessFaxNumber != "")
                sw.WriteLine("TEL;WORK;FAX:" + this.BusinessFaxNumber);
            if (this.HomeFaxNumber != "")
                sw.WriteLine("TEL;HOME;FAX:" + this.HomeFaxNumber);
            if (this.Home2TelephoneNumber != "")
                sw.WriteLine("TEL;HOME;VOICE:" + this.Home2TelephoneNumber);
            // Writes the work address block if any of these six fields is non-empty. Empty fields
            // still occupy their slots in the line.
            if (this.OfficeLocation != "" | this.BusinessAddressStreet != "" |
                this.BusinessAddressCity != "" | this.BusinessAddressState != "" |
                this.BusinessAddressCountry != "" | this.BusinessAddressPostalCode != "")
            {
                // The empty first component is the PO box, then OfficeLocation, street, city,
                // state, postal code and country. For example, this gives "ADR;WORK:;Bldg 4;1 Main
                // St;Springfield;IL;62701;USA".
                sw.WriteLine("ADR;WORK:;" + this.OfficeLocation + ";" +
                    this.BusinessAddressStreet + ";" + this.BusinessAddressCity + ";" +
                    this.BusinessAddressState + ";" + this.BusinessAddressPostalCode + ";" +
                    this.BusinessAddressCountry);
                // The label lays the same fields out as printable lines. For the example above it
                // is "Bldg 4", "1 Main St", "Springfield, IL 62701" and "USA" joined by CRLF, then
                // quoted-printable encoded so it fits on one vCard line.
                sw.WriteLine("LABEL;WORK;ENCODING=QUOTED-PRINTABLE:" +
                    Utilities.QuotedPrintableEncode(this.OfficeLocation + "\r\n" +
                    this.BusinessAddressStreet + "\r\n" + this.BusinessAddressCity + ", " +
                    this.BusinessAddressState + " " + this.BusinessAddressPostalCode +
                    "\r\n" + this.BusinessAddressCountry));
            }
            if (this.HomeAddressStreet != "" | this.HomeAddressCity != "" |
                this.HomeAddressState != "" | this.HomeAddressCountry != "" |
                this.HomeAddressPostalCode != "")
            {
                // The two leading semicolons leave the PO box and extended-address components
                // empty. Street, city, state, postal code and country follow.
                sw.WriteLine("ADR;HOME:;;" + this.HomeAddressStreet + ";" +
                    this.HomeAddressCity + ";" + this.HomeAddressState + ";" +
                    this.HomeAddressPostalCode + ";" + this.HomeAddressCountry);
                sw.WriteLine("LABEL;HOME;ENCODING=QUOTED-PRINTABLE:" +
                    Utilities.QuotedPrintableEncode(this.HomeAddressStreet + "\r\n" +
                    this.HomeAddressCity + ", " + this.HomeAddressState + " " +
                    this.HomeAddressPostalCode + "\r\n" + this.HomeAddressCountry));
            }
            // Each access to WebPage re-reads and re-parses the stored string, so the check and
            // the written value come from two separate reads.
            if (this.WebPage != null)
                sw.WriteLine("URL;WORK:" + this.WebPage.ToString());
            // Dates are written as year, month and day digits. For example, 15 March 1980 gives
            // "BDAY:19800315".
            if (this.Birthday != DateTime.MinValue)
                sw.WriteLine("BDAY:" + this.Birthday.ToString("yyyyMMdd"));
            if (this.Email1Address != "")
                sw.WriteLine("EMAIL;PREF;INTERNET:" + this.Email1Address);
            // Close flushes the buffered text to the file; the END line is the last line written.
            sw.WriteLine("END:VCARD");
            sw.Close();
        }

        /// <summary>
        /// Passes the item's poomId, together with ItemType.Contact, to Utilities.FindOnMap.
        /// </summary>
        public void FindOnMap()
        {
            Utilities.FindOnMap(this.ItemId.poomId, ItemType.Contact);
        }

        /// <summary>
        /// Returns FileAs, read from the COM item at call time. After Dispose or Delete this
        /// throws, because contact is null.
        /// </summary>
        public override string ToString()
        {
            return FileAs;
        }
        #endregion
    }
}
