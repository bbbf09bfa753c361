/*
 * Exposes an Act framework session through a COM-visible class whose calls return bool: log on,
 * prepare three image fields and the layouts, then read, add, change or delete contacts. LogOn and
 * Initialize pass their arguments to pool-thread workers through shared fields, then wait on
 * volatile flags and call PeekMessage_win32 between sleeps. Reads and changes work on one contact
 * cached by GUID; changes are staged in m_ModifyFields and image paths until
 * UpdateModifiedContact, and a new contact is staged on m_NewContact until UpdateNewContact saves
 * it. Failures set m_ErrorCode and m_ErrorMessage; a caught exception leaves the code NONE and
 * puts its text in the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;
using System.Reflection;
using Act;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Framework.Fields;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using LayoutModifier;
using System.Threading;


namespace ACT10Addin
{
	[GuidAttribute("CF48679B-5576-490a-8B98-2731711F33BA"),ComSourceInterfaces(typeof(WorldCard_Events10)) , ClassInterface(ClassInterfaceType.None)]
	public partial class WorldCard10:WorldCard_Interface10
	{
        #region Variable declaration
        /// <summary>
        /// Passed as the product name to HasWorldCardLayout, CreateWorldCardLayoutPath and Modify,
        /// so every layout check and layout change in Initialize_Thread uses the same name.
        /// </summary>
        private const string m_ProductName = "WorldCard";

        //Interface declaration

        // The ACT! API object
        private Act.Framework.ActFramework m_ActFramework;
        // get a unique identifier that refers the selected ACT dtabase
        private string m_MD5Hash = string.Empty;
        // get contact GUIDs
        private Act.Framework.Contacts.ContactList m_GetContactGuid;
        // return the error message
        private string m_ErrorMessage;
        // return the error code
        private ACT9MSG_ErrorCode m_ErrorCode;
        // to avoid the filename conflict when generating 
        //  a unique file name
        private static ulong m_UniqueFilenameCounter = 0;
        // get/set a CARD_FRONT, CARD_BACK, LOGO from/to a existed contact
        private Act.Framework.Contacts.Contact m_ExistedContact;
        // new contact
        private Act.Framework.Contacts.Contact m_NewContact;
        // field name
        private string m_DisplayName_CardFront = "Name Card-Front";
        /// <summary>
        /// These display names and the front-card name above identify the three Card-type image
        /// fields. They are passed by ref to the field lookup, field creation and image read and
        /// write helpers, and name the same fields in Initialize_Thread, GetStringFieldValue,
        /// UpdateNewContact and UpdateModifiedContact.
        /// </summary>
        private string m_DisplayName_CardBack = "Name Card-Back";
        private string m_DisplayName_Logo = "Logo";
        // mapping fields
        private System.Collections.Hashtable m_ModifyFields = new System.Collections.Hashtable();
        /// <summary>
        /// These hold the temp JPEG paths most recently written by GetStringFieldValue, one per
        /// image kind. CloseExistedContact deletes the files at these paths; a later export of the
        /// same kind replaces the stored path.
        /// </summary>
        private string m_Get_CardFrontPath = string.Empty;
        private string m_Get_CardBackPath = string.Empty;
        private string m_Get_LogoPath = string.Empty;
        /// <summary>
        /// This holds the ID of m_NewContact, captured when BeforeAddContact creates it.
        /// BeforeAddContact, UpdateNewContact and IsAddingNewContact treat the pending contact as
        /// valid only while its ID still equals this value; AfterAddContact resets it to
        /// Guid.Empty.
        /// </summary>
        private Guid m_NewContactGuid = Guid.Empty;
        /// <summary>
        /// These are image file paths staged by AddStringFieldValue for the pending new contact.
        /// UpdateNewContact loads them and then clears all three after a save, a duplicate, a
        /// missing contact or an exception alike, so images never carry over to the next new
        /// contact.
        /// </summary>
        private string m_Add_CardFrontPath = string.Empty;
        private string m_Add_CardBackPath = string.Empty;
        private string m_Add_LogoPath = string.Empty;
        /// <summary>
        /// These are the image paths staged for an existing contact, used and cleared by
        /// UpdateModifiedContact, and cleared when another contact is opened.
        /// </summary>
        private string m_Modify_CardFrontPath = string.Empty;
        private string m_Modify_CardBackPath = string.Empty;
        private string m_Modify_LogoPath = string.Empty;

        // logging function
        private util logUtil = new util();
        #endregion

        #region Common Function Implementation
        /// <summary>
        /// Constructor
        /// </summary>
        public WorldCard10()
        {
            // The framework object is created once here and reused by every later call; none of
            // the contact or field calls can work until LogOn has logged it on to a database.
            m_ActFramework = new ActFramework();
        }
        /// <summary>
        /// Looks a contact up by ID through a one-element array, passing null as the first argument
        /// of GetContactsByID. It returns the first match, or null when nothing matches;
        /// DeleteContact and GetContact read members of the result inside their try blocks, so an
        /// unknown GUID ends in their catch.
        /// </summary>
        private Act.Framework.Contacts.Contact GetContactReference(ref Guid in_GUID)
        {
            // find the reference by GUID
            Guid[] GUIDs = { in_GUID };
            Act.Framework.Contacts.ContactList contacts = m_ActFramework.Contacts.GetContactsByID(null, GUIDs);
            if (contacts.Count < 1)
            {
                return null;
            }
            else
            {
                return contacts[0];
            }

        }

        /// <summary>
        /// Log into the ACT! database
        /// </summary>
        /// <param name="in_XmlPADFile">Data file path.</param>
        /// <param name="in_UserName">Log in user.</param>
        /// <param name="in_Password">Password.</param>
        public bool LogOn(string in_XmlPADFile,string in_UserName, string in_Password)
        {
            // The arguments go into shared fields because the work item is queued without a state
            // object, and LogOn_Thread reads them back from there. Both flags are reset before
            // queueing, so the wait loop below cannot pick up the result of an earlier call.
            try
            {
                strXmlPADFile = in_XmlPADFile;
                strUserName = in_UserName;
                strPassword = in_Password;
                bLogOnEnd = false;
                bLogOnSuccessful = false;
                logUtil.WriteLine("initialize LogOn thread");
                ThreadPool.QueueUserWorkItem(new WaitCallback(LogOn_Thread));
                logUtil.WriteLine("initialize LogOn thread ok");

                // There is no timeout: the loop ends only when LogOn_Thread sets bLogOnEnd, which
                // its success path, its missing-file path and its catch block all do. Each pass
                // calls PeekMessage_win32 and then sleeps 100 ms, so the caller returns within
                // about 100 ms of the worker finishing.
                while (bLogOnEnd == false)
                {
                    new Win32FuncInvoker().PeekMessage_win32();
                    Thread.Sleep(100);
                }

                logUtil.WriteLine("initialize end");

                // On its failure paths the worker sets bLogOnEnd before bLogOnSuccessful, which
                // makes no difference here because LogOn already set bLogOnSuccessful to false
                // before queueing the work.
                return bLogOnSuccessful;
            }
            catch (Exception ex)
            {
                // This is reached only when queueing or the wait loop itself throws; failures
                // inside the worker come back as a false bLogOnSuccessful instead.
                m_ErrorMessage = ex.Message;
                logUtil.WriteLine("exception when LogOn(): " + m_ErrorMessage);
                return false;
            }
        }
        ///<summary>
        /// worker thread that logs on to the ACT! database
        /// while the calling thread keeps pumping messages.
        ///</summary>
        
        public void LogOn_Thread(Object o)
        {
            logUtil.WriteLine("LogOn_Thread start");
            // The shared arguments are copied into locals once at the start. The PAD path and user
            // name are written to the log below; the password is not.
            string in_XmlPADFile = strXmlPADFile;
            string in_UserName = strUserName;
            string in_Password = strPassword;
            logUtil.WriteLine("in_XmlPADFile:" + in_XmlPADFile);
            logUtil.WriteLine("in_UserName:" + in_UserName);
            try
            {
                // m_UniqueFilenameCounter is static, so this reset affects every instance.
                // GetUniqueFilename skips names that already exist on disk, so restarting at 0
                // does not overwrite leftover temp files; the first names tried may simply be
                // taken already.
                m_UniqueFilenameCounter = 0;
                // A missing PAD file is reported as MSG_NOT_FOUND_PAD without any logon attempt,
                // and the earlier session and m_MD5Hash are left as they were.
                if (!System.IO.File.Exists(in_XmlPADFile))
                {
                    logUtil.WriteLine("File.Exists(in_XmlPADFile) == false:");
                    SetErrorMessage(ACT9MSG_ErrorCode.MSG_NOT_FOUND_PAD);
                    bLogOnEnd = true;
                    bLogOnSuccessful= false;
                    logUtil.WriteLine("Logon failed");
                    return;
                }
                LayoutModifier.Modifier.CheckLocationTag(in_XmlPADFile);
                
                // Logging off a current session first lets LogOn be called again on the same
                // framework object to switch to another database or user.
                if (m_ActFramework.IsLoggedOn)
                {
                    logUtil.WriteLine("m_ActFramework.IsLoggedOn == true,LogOff");
                    m_ActFramework.LogOff();
                }
                    logUtil.WriteLine("m_ActFramework.LogOn");
                m_ActFramework.LogOn(in_XmlPADFile, in_UserName, in_Password);
                logUtil.WriteLine("m_ActFramework.LogOn ok");
                // The hash input is the PAD path followed directly by the user name, with no
                // separator and no password. The same database opened by two users therefore gives
                // two identifiers, while a changed password gives the same one.
                m_MD5Hash = CreateMD5HashString(in_XmlPADFile + in_UserName);
                logUtil.WriteLine("CreateMD5HashString ok");
                // Clears any error code and message left by an earlier call before the success
                // flags are raised.
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                bLogOnSuccessful = true;
                bLogOnEnd = true;
                logUtil.WriteLine("LogOn_Thread end");
            }
            catch (Exception ex)
            {
                // A failed logon clears m_MD5Hash, so a later GetMD5Hash returns false.
                // m_ErrorCode is not set here and still holds whatever an earlier call left in it.
                m_ErrorMessage = ex.Message;
                m_MD5Hash = string.Empty;
                logUtil.WriteLine("Exception when log on:" + m_ErrorMessage);
                bLogOnEnd = true;
                bLogOnSuccessful = false;
                logUtil.WriteLine("Logon failed");
            }
        } //public void LogOn_Thread(Object o)
        
        /// <summary>
        /// Determinte if ACT! database can be locked
        /// 
        /// </summary>
        public bool CanDatabasebeLocked()
        {
            // This only tests whether a lock could be taken; it never takes one. AddCustomField
            // and AddPictureFieldtoACTDatabase call LockDatabase themselves when it returns true.
            bool bCanLock;
            int i = 0;
            bCanLock = m_ActFramework.Database.CanILockImmediately();

            // Trace: when the first check fails, the loop sleeps 500 ms and checks again, up to 10
            // times. The 11th sleep brings i to 11, so the method gives up after 11 checks and
            // about 5.5 seconds, setting MSG_ACT_DATABASE_IS_BUSYING.
            while (!bCanLock)
            {
                Thread.Sleep(500);
                i++;
                if (i > 10)
                {
                    logUtil.WriteLine("wait time for locking database exceeds 5 seconds");
                    SetErrorMessage(ACT9MSG_ErrorCode.MSG_ACT_DATABASE_IS_BUSYING);
                    return false;
                }
                bCanLock = m_ActFramework.Database.CanILockImmediately();
            } // end of while
            return true;
        }

        /// <summary>
        /// Initialization
        /// 
        /// </summary>
        /// <remarks>
        /// Add three custom field by the path of ACT! PAD. 
        /// these fields store the image data abstracted from the BCR.
        /// Furthermore, modify the ACT! layout, allowing user to drag n' drop 
        /// the images.
        /// 
        /// </remarks>
        public bool Initialize(string in_XmlPADFile)
 
        {
            // This uses the same hand-off as LogOn: the PAD path goes through strXmlPADFile, which
            // LogOn also writes, and the caller waits on bInitialEnd while Initialize_Thread runs
            // on a pool thread.
            try
            {
                strXmlPADFile = in_XmlPADFile;
                bInitialEnd = false;
                bInitialSuccessful = false;
                logUtil.WriteLine("Initialize() : start initial thread ");
                ThreadPool.QueueUserWorkItem(new WaitCallback(Initialize_Thread));
                logUtil.WriteLine("Initialize() : start initial thread ok");

                // As with LogOn there is no timeout; Initialize_Thread sets bInitialEnd on each
                // return inside its try block and in its catch block.
                while (bInitialEnd == false)
                {
                    new Win32FuncInvoker().PeekMessage_win32();
                    Thread.Sleep(100);
                }
                logUtil.WriteLine("Initialize() end");

                // The return value is bInitialSuccessful only, so an Initialize that returns true
                // can still leave a warning code such as MSG_NOT_FOUND_CLY for GetErrorCode to
                // report.
                return bInitialSuccessful;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                logUtil.WriteLine("exception when Initialize(): " + m_ErrorMessage);
                return false;
            }
        } //public bool Initialize(string in_XmlPADFile)
        /// <summary>
        /// This state is shared between the COM entry points and their pool-thread workers. The
        /// flags are volatile, so the caller's loop sees the result set before the end flag.
        /// </summary>
        private string strXmlPADFile;
        private string strUserName;
        private string strPassword;
        private volatile bool bLogOnEnd;
        private volatile bool bLogOnSuccessful;
        private volatile bool bInitialEnd;
        private volatile bool bInitialSuccessful;
        /// <summary>
        /// Runs on a pool thread. A subscriber database is only checked for the three fields and
        /// for a layout that HasWorldCardLayout accepts. Any other database has the three fields
        /// created or confirmed, and then each layout that HasWorldCardLayout rejects is given a
        /// layout path and changed by Modify.
        /// </summary>
        public void Initialize_Thread(Object o)
        {
            logUtil.WriteLine("Initialize_Thread() start");
            string in_XmlPADFile = strXmlPADFile;

            // loosen the lock
            m_ActFramework.Database.UnlockDatabase();
            try
            {
                // These are filled through out parameters with the stored column names of the
                // three fields. In the non-subscriber path they become "TBL_CONTACT.<column>"
                // names for the layout modifier.
                String columnName_Front = null;
                String columnName_Back = null;
                String columnName_Logo = null;
                bool bAddFieldResult = false;

                // a subscriber database only checks that the image fields
                // and the WorldCard layouts already exist.
                if (m_ActFramework.ActDatabase.IsSubscriber == true)
                {
                    
                    // The three checks run in the order front, back, logo, and each runs only if
                    // the previous field was found. The first missing field ends the checks with
                    // bExistedFields false.
                    bool bExistedFields = IsCustomFieldExisted(ref m_DisplayName_CardFront,
                    FieldDataType.Card, out columnName_Front);

                    if (bExistedFields == true)
                    {
                        bExistedFields = IsCustomFieldExisted(ref m_DisplayName_CardBack,
                        FieldDataType.Card, out columnName_Back);
                        if (bExistedFields == true)
                        {
                            bExistedFields = IsCustomFieldExisted(ref m_DisplayName_Logo,
                            FieldDataType.Card, out columnName_Logo);
                        }
                    }

                    if (bExistedFields == true)
                    {
                        // This is the layout rule for subscribers: a null or empty layout list
                        // counts as success, and otherwise at least one layout must satisfy
                        // HasWorldCardLayout. With three layouts of which only the second
                        // qualifies, the loop stops at index 1 and the check passes; with none
                        // qualifying it fails.
                        string[] CLYFiles = LayoutModifier.Modifier.GetLayouts(in_XmlPADFile);
                        if(CLYFiles == null)
                        {
                            bExistedFields = true;
                        }
                        else
                        {
                            if (CLYFiles.Length <= 0)
                            {
                                bExistedFields = true;
                            }
                            //check if layout path has WorldCard path
                            bool bHasWorldCardLayout = false;
                            for (int i = 0; i < CLYFiles.Length;i++ )
                            {
                                if (LayoutModifier.Modifier.HasWorldCardLayout(CLYFiles[i],m_ProductName) == true)
                                {
                                    bHasWorldCardLayout = true;
                                    break;
                                }
                            }
                            // For a non-null list this test alone decides the result, and it
                            // replaces whatever the Length check above assigned.
                            if (bHasWorldCardLayout == true || CLYFiles.Length <= 0)
                            {
                                bExistedFields = true;
                            }
                            else
                            {
                                bExistedFields = false;
                            }
                        }
                    }

                    // In both branches the result flag is written before the end flag, so the
                    // waiting caller reads the final value.
                    if (bExistedFields == true)
                    {
                        bInitialSuccessful = true;
                        bInitialEnd = true;
                    }
                    else
                    { 
                        bInitialEnd = true;
                        bInitialSuccessful = false;
                    }
                    // Subscriber databases return here without any field being created or any
                    // layout being edited.
                    return;
                }
                

                columnName_Front = null;
                columnName_Back = null;
                columnName_Logo = null;
                bAddFieldResult = false;

                logUtil.WriteLine("AddPictureField");
                // Fields are created or confirmed in the order front, back, logo, and each step
                // runs only if the previous one reported true. A failure therefore stops the chain
                // and leaves the later fields untouched.
                bAddFieldResult = AddPictureField(ref m_DisplayName_CardFront,
                    out columnName_Front);
                logUtil.WriteLine("AddPictureField ok");

                if (bAddFieldResult == true)
                {
                    logUtil.WriteLine("AddPictureField2 ");
                    bAddFieldResult = AddPictureField(ref m_DisplayName_CardBack,
                        out columnName_Back);
                    logUtil.WriteLine("AddPictureField2 ok");
                    if (bAddFieldResult == true)
                    {
                        logUtil.WriteLine("AddPictureField3 ");
                        bAddFieldResult = AddPictureField(ref m_DisplayName_Logo,
                            out columnName_Logo);
                        logUtil.WriteLine("AddPictureField3 ok ");
                    }
                }
                // A failure from AddPictureField leaves bInitialSuccessful false, as Initialize
                // set it, and keeps the error code that AddPictureField set.
                if(bAddFieldResult)
                {
                    // This clears any busy error left by the retries above.
                    SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                    logUtil.WriteLine("AddFieldResult :true ");
                    string[] CLYFiles;
                    //get all existed cly files
                    CLYFiles = LayoutModifier.Modifier.GetLayouts(in_XmlPADFile);
                    // With no layout files the fields still count as created, so Initialize
                    // returns true while GetErrorCode reports MSG_NOT_FOUND_CLY as a warning. The
                    // same happens for an empty list just below.
                    if (CLYFiles == null)
                    {
                        SetErrorMessage(ACT9MSG_ErrorCode.MSG_NOT_FOUND_CLY);
                        bInitialSuccessful = true;
                        bInitialEnd = true;
                        logUtil.WriteLine("CLYFiles == null");
                        return;
                    }
                    if(CLYFiles.Length <= 0)
                    {
                        SetErrorMessage(ACT9MSG_ErrorCode.MSG_NOT_FOUND_CLY);
                        bInitialSuccessful = true;
                        bInitialEnd = true;
                        logUtil.WriteLine("CLYFiles.Length <= 0");
                        return;
                    }

                    logUtil.WriteLine("Initialize_Thread,Modifier layout ");
                    // The modifier receives qualified column names; a front field stored as column
                    // X, for example, is handed over as "TBL_CONTACT.X". The same three names
                    // apply to every layout changed in the loop below.
                    LayoutModifier.Modifier modifier = new LayoutModifier.Modifier();
                    modifier.FieldName_NameCardFront = string.Format("TBL_CONTACT.{0}", columnName_Front);
                    modifier.FieldName_NameCardBack = string.Format("TBL_CONTACT.{0}", columnName_Back);
                    modifier.FieldName_Logo = string.Format("TBL_CONTACT.{0}", columnName_Logo);


                    int FilesCount = CLYFiles.Length;
                    // The flags for every layout are collected before any layout is changed.
                    // Modify therefore receives the state from before this pass, together with the
                    // full list and its count.
                    bool[] bIfLayoutInWorldCardPath = new bool[FilesCount];

                    // Success is assumed before the loop. The first failed Modify sets
                    // MSG_ADD_TAB_ERROR, flips the flag and breaks, so layouts already changed
                    // stay changed and later ones are not visited.
                    bInitialSuccessful = true;
                    for (int i = 0; i < CLYFiles.Length;i++ )
                    {
                        bIfLayoutInWorldCardPath[i] = LayoutModifier.Modifier.HasWorldCardLayout(CLYFiles[i], m_ProductName);
                    }
                    for (int i = 0; i < CLYFiles.Length; i++)
                    {
                        //if layout file in WordCard path is exsited,ignore it.
                        if (LayoutModifier.Modifier.HasWorldCardLayout(CLYFiles[i], m_ProductName) == false)
                        {
                            
                            // Each layout that HasWorldCardLayout rejects gets its layout path
                            // created first, and then Modify is called on it with the layout's own
                            // directory as the second argument.
                            LayoutModifier.Modifier.CreateWorldCardLayoutPath(CLYFiles[i], m_ProductName);
                            
                            string sErrorMessage;
                            if (modifier.Modify(CLYFiles[i], System.IO.Path.GetDirectoryName(CLYFiles[i]), out sErrorMessage,m_ProductName,CLYFiles,bIfLayoutInWorldCardPath,FilesCount) == false)
                            {
                                SetErrorMessage(ACT9MSG_ErrorCode.MSG_ADD_TAB_ERROR);
                                bInitialSuccessful = false;
                                break;
                            }
                        }
                    }    
                }
                logUtil.WriteLine("Modifier layout ok,Initialize_Thread() end");
                // On the field-failure path bInitialSuccessful stays false.
                bInitialEnd = true;
                
            }
            catch (Exception ex)
            {
                // As in every catch block of this class, the code is set to NONE and the exception
                // text goes into m_ErrorMessage; the flags are still raised, so Initialize returns
                // false.
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                logUtil.WriteLine("exception when initialize: " + m_ErrorMessage);
                bInitialEnd = true;
                bInitialSuccessful = false;
            }
        } //public void Initialize_Thread(Object o)

        /// <summary>
        /// Log off ACT!
        /// 
        /// </summary>
        public void LogOff()
        {
            // Clears m_MD5Hash and logs off only when a session exists; SuppressFinalize and
            // PostMessage run in either case.
            if (m_ActFramework.IsLoggedOn)
            {
                m_MD5Hash = string.Empty;
                m_ActFramework.LogOff();
            }
            // PostMessage is also sent after a successful delete and after a new or changed
            // contact is saved.
            GC.SuppressFinalize(this);
            new ISWin32API().PostMessage();
        }

        /// <summary>
        /// Create a unique identifier that refers the database that was selected.
        /// Using MD5 Hash
        /// 
        /// </summary>
        /// <param name="in_String">The database path and the user name.</param>
        private string CreateMD5HashString(string in_String)
        {
            MD5 md5Hasher = MD5.Create();
            // Encoding.Default is the system ANSI code page on .NET Framework, so the same path
            // text can produce different bytes, and a different hash, on machines that use
            // different code pages.
            byte[] data = md5Hasher.ComputeHash(System.Text.Encoding.Default.GetBytes(in_String));
            StringBuilder stringBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                // Each of the 16 MD5 bytes becomes two lowercase hex digits, giving 32 characters;
                // for example, byte 10 becomes "0a" and byte 255 becomes "ff".
                stringBuilder.Append(data[i].ToString("x2"));
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Get a unique identifier that was generated when ACT! database was logged in.
        /// </summary>
        /// <param name="out_Result">Return a unique identifier.</param>
        /// <param name="in_Length">Return its length.</param>
        public bool GetMD5Hash(out string out_Result, ref int in_Length)
        {
            // m_MD5Hash is non-empty only from a successful logon until LogOff or a failed logon
            // clears it. in_Length is written, not read: it is set to 32 on success and to 0
            // otherwise.
            if (m_MD5Hash.Length > 0)
            {
                out_Result = m_MD5Hash;
                in_Length = m_MD5Hash.Length;
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            else
            {
                in_Length = 0;
                out_Result = string.Empty;
                SetErrorMessage(ACT9MSG_ErrorCode.MSG_GET_CONTACTID_ERROR);
                return false;
            }
        }

        /// <summary>
        /// Get the number of the contact(s) that was selected.
        /// 
        /// </summary>
        /// <param name="out_Count">Return the number of the contact(s) that was selected</param>
        public bool GetContactListCount(ref int out_Count)
        {
            try
            {
                // This counts the list that GetContacts returns with no sort criteria, which is
                // the same call BeforeGetContactGuid makes. A count taken just before enumeration
                // therefore gives the index range for GetContactGuid.
                Act.Framework.Contacts.ContactList contacts =
                        m_ActFramework.Contacts.GetContacts((SortCriteria[])null);
                out_Count = contacts.Count; // how many?
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                // On an exception the count is 0 and the code is NONE, and only the message shows
                // the failure.
                out_Count = 0;
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }


        /// <summary>
        /// Disassociate all contact related things
        /// for the per enume contact GUID
        /// 
        /// </summary>
        public bool BeforeGetContactGuid()
        {
            // create a object referred the contact that was selected
            if (m_GetContactGuid != null)
            {
                m_GetContactGuid = null;
            }
            try
            {
                // This takes the snapshot that GetContactGuid indexes into. The snapshot is held
                // until AfterGetContactGuid, or until the next BeforeGetContactGuid replaces it.
                m_GetContactGuid = m_ActFramework.Contacts.GetContacts((SortCriteria[])null);
                if (m_GetContactGuid == null)
                {
                    SetErrorMessage(ACT9MSG_ErrorCode.MSG_PREPARE_GETTING_GUID_ERROR);
                    return false;
                }
                else
                {
                    SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                    return true;
                }
            }
            catch(Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }

        /// <summary>
        /// Getting the contact GUID of per enumerate index.
        /// 
        /// </summary>
        /// <param name="in_Index">The index of the enumerate ACT contact</param>
        /// <param name="out_GUID">Each contact GUID</param>
        public bool GetContactGuid(int in_Index ,ref Guid out_GUID)
        {
            try
            {
                // Without a snapshot from BeforeGetContactGuid, or after AfterGetContactGuid has
                // dropped it, the method returns Guid.Empty with MSG_GET_GUID_ERROR.
                if (m_GetContactGuid != null)
                {
                    // in_Index addresses the snapshot, so valid values run from 0 to its Count
                    // minus 1. An index the list rejects ends in the catch with Guid.Empty.
                    out_GUID = m_GetContactGuid[in_Index].ID;
                    SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                    return true;
                }
                out_GUID = Guid.Empty;
                SetErrorMessage(ACT9MSG_ErrorCode.MSG_GET_GUID_ERROR);
                return false;
            }
            catch (Exception ex)
            {
                out_GUID = Guid.Empty;
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }

        /// <summary>
        /// Per enumerate contact is done.
        /// 
        /// </summary>
        public void AfterGetContactGuid()
        {
            // This drops the snapshot. A later GetContactGuid fails with MSG_GET_GUID_ERROR until
            // BeforeGetContactGuid runs again.
            m_GetContactGuid = null;
        }
        
        /// <summary>
        /// Get defined error messages.
        /// 
        /// </summary>
        /// <param name="out_ErrorMessage">error message.</param>
        public void GetErrorMessage(out string out_ErrorMessage)
        {
            // After a caught exception the code is NONE and this text is the only sign of the
            // failure. After SetErrorMessage with any other code, the text is whatever was stored
            // before.
            out_ErrorMessage = m_ErrorMessage;
        }

        public void GetErrorCode(ref int out_ErrorCode)
        {
            // The enum value is returned as its underlying integer, so callers compare it against
            // the numeric values of ACT9MSG_ErrorCode.
            out_ErrorCode = (int)m_ErrorCode;
        }

        /// <summary>
        /// Only NONE touches the message, clearing it; any other code leaves m_ErrorMessage as it
        /// was, so for those failures the code is what identifies the error.
        /// </summary>
        private void SetErrorMessage(ACT9MSG_ErrorCode in_ErrorCode)
        {
            m_ErrorCode = in_ErrorCode;
            if (in_ErrorCode == ACT9MSG_ErrorCode.NONE)
            {
                m_ErrorMessage = string.Empty;
            } // end of if
        }

        /// <summary>
        /// Deleting the existed contact in view.
        /// 
        /// </summary>
        /// <param name="in_GUID"></param>
        public bool DeleteContact(ref Guid in_GUID)
        {
            try
            {
                // Only Person contacts are deleted; any other type is refused with
                // MSG_DELETE_CONTACT_ERROR. An unknown GUID gives null here, and reading its
                // ContactType throws into the catch below.
                Act.Framework.Contacts.Contact contact = GetContactReference(ref in_GUID);
                if (contact.ContactType == ContactType.Person)
                {
                    m_ActFramework.Contacts.DeleteContact(contact);
                    SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                    new ISWin32API().PostMessage();
                    return true;
                }
                else
                {
                    SetErrorMessage(ACT9MSG_ErrorCode.MSG_DELETE_CONTACT_ERROR);
                    return false;
                }
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }
        #endregion // #region Common Function Implementation
        #region Get Data Function Implementation
        /// <summary>
        /// Get the descriptor of custom field
        /// </summary>
        /// <param name="in_DisplayName">The name of custom field which is displayed in ACT!</param>
        /// <param name="in_FieldDataType">The data type of custom field</param>
        /// <returns>The descriptor of custom field</returns>
        private ContactFieldDescriptor GetCustomFieldDescriptor(ref string in_DisplayName,
            FieldDataType in_FieldDataType)
        {
            // The lookup is retried one second apart. Trace: a failed first attempt is followed by
            // retries while i runs from 1 to 10, for 11 attempts; the 11th sleep brings i to 11,
            // and the method returns the last, possibly null, descriptor with
            // MSG_ACT_DATABASE_IS_BUSYING after about 11 seconds.
            logUtil.WriteLine("GetCustomFieldDescriptor start");            
            int i = 0;
            bool bSuccessful = false;
            ContactFieldDescriptor contactFieldDescriptor = GetCustomFieldDescriptorinACTDatabase(ref in_DisplayName,
                in_FieldDataType, ref bSuccessful);
            // A success on any attempt returns at once and leaves the error code unchanged.
            while (!bSuccessful)
            {
                Thread.Sleep(1000);
                i++;
                if (i > 10)
                {
                    logUtil.WriteLine("retrying GetCustomFieldDescriptor() exceeds 10 times");
                    SetErrorMessage(ACT9MSG_ErrorCode.MSG_ACT_DATABASE_IS_BUSYING);
                    return contactFieldDescriptor;
                }
                logUtil.WriteLine("GetCustomFieldDescriptorinACTDatabase fail, retry:" + Convert.ToString(i) + "time(s)");
                contactFieldDescriptor = GetCustomFieldDescriptorinACTDatabase(
                    ref in_DisplayName, in_FieldDataType, ref bSuccessful);    
            } // end of while(!bSuccessful)
            return contactFieldDescriptor;
        } //private ContactFieldDescriptor GetCustomFieldDescriptor(...

        /// <summary>
        /// Determine if the field is existed
        /// </summary>
        /// <param name="in_DisplayName">The name of field which is displayed in ACT!</param>
        /// <param name="in_FieldDataType">The data type of field</param>
        /// <param name="out_ColumnName">The name of field stored in ACT!</param>
        /// <returns>True/false</returns>
        private bool IsCustomFieldExisted(ref string in_DisplayName, FieldDataType in_FieldDataType, 
            out string out_ColumnName)
        {
            // A null descriptor, including one returned after the retries run out, is reported as
            // a missing field with an empty column name. Any busy code set during the retries
            // stays in m_ErrorCode.
            ContactFieldDescriptor field = GetCustomFieldDescriptor(ref in_DisplayName, in_FieldDataType);
            if (field != null)
            {
                out_ColumnName = field.ColumnName;
                return true;
            }
            else
            {
                out_ColumnName = string.Empty;
                return false;
            }
        } //private bool IsCustomFieldExisted(
        /// <summary>
        /// Adding a new field to ACT!
        /// </summary>
        /// <param name="in_DisplayName">The name of field which is displayed in ACT!</param>
        /// <param name="in_FieldDataType">The data type of field</param>
        /// <param name="in_Length">The length of data (length is valid for string data)</param>
        /// <returns>A field descriptor</returns>
        private FieldDescriptor AddCustomField(ref string in_DisplayName,
            FieldDataType in_FieldDataType, int in_Length)
        {
            // The lock is taken only if CanDatabasebeLocked says it can within about 5.5 seconds;
            // otherwise the field is created without a lock. UnlockDatabase is called afterwards
            // on both the success path and the exception path.
            if (CanDatabasebeLocked())
            {
                m_ActFramework.Database.LockDatabase(DatabaseLockReason.BatchTransaction);
            }

            FieldDescriptor newPersonField = null;
            try
            {
                // create the field
                newPersonField = new FieldDescriptor(in_DisplayName, RecordType.Person,
                        in_FieldDataType);
                // These properties are set before Save, so they are saved with the field. Only
                // string fields get a length attribute, and Card fields are created with length 0.
                newPersonField.IsPrimary = false;
                newPersonField.IsTracked = false;
                newPersonField.AllowEmpty = true;

                // only string data type has length attribute
                if (in_FieldDataType == FieldDataType.String)
                {
                    newPersonField.Attributes[FieldProperty.StringSize] = new
                        LengthAttribute(in_Length);
                }
                // save the field 
                m_ActFramework.Fields.Save(newPersonField);
            }
            catch (Exception ex)
            {
                m_ActFramework.Database.UnlockDatabase();
                throw ex;
            }

            m_ActFramework.Database.UnlockDatabase();
            return newPersonField;
        }

        /// <summary>
        /// Create a unique file name
        /// </summary>
        /// <param name="in_Directory">seed directory</param>
        /// <param name="in_Seed">seed prefix</param>
        /// <returns>unique name</returns>
        public string GetUniqueFilename(string in_Directory, string in_Seed)
        {
            // Candidate names have the form "<dir><separator>_ACT9Addin_<n>.JPG", where n comes
            // from the shared static counter, which moves past every name tried. With the counter
            // at 3 and _ACT9Addin_3.JPG on disk, 3 is tried and skipped, 4 is returned and the
            // counter ends at 5.
            if (System.IO.Directory.Exists(in_Directory))
            {
                System.Text.StringBuilder stringBuilder;
                System.Text.StringBuilder resultBuilder = new System.Text.StringBuilder(in_Directory);
                // The separator (a backslash on Windows) is added only when it is missing, so
                // "C:\Temp" and "C:\Temp\" give the same result. An empty directory string never
                // reaches this point, because Directory.Exists returns false for it.
                if (resultBuilder[resultBuilder.Length - 1] != System.IO.Path.DirectorySeparatorChar)
                {
                    resultBuilder.Append(System.IO.Path.DirectorySeparatorChar);
                }
                // The loop checks only whether a file exists, so a name returned here can still be
                // taken by another writer before the caller saves to it.
                do
                {
                    stringBuilder = new StringBuilder(resultBuilder.ToString());
                    stringBuilder.Append(string.Format("_ACT9Addin_{0}", m_UniqueFilenameCounter));
                    stringBuilder.Append(".JPG");

                    m_UniqueFilenameCounter++;
                }
                while (System.IO.File.Exists(stringBuilder.ToString()));
                return stringBuilder.ToString();
            }
            else
            {
                throw new Exception("GetUniqueFilename() parameter 1: The directory doesn't exist.");
            }
        } //public string GetUniqueFilename(string in_Directory, string in_Seed)

        /// <summary>
        /// Get the picture from the custom field(picture type)
        /// </summary>
        /// <param name="in_Contact">The contact which has the picture field</param>
        /// <param name="in_DisplayName">The name of field which is displayed in ACT!</param>
        /// <param name="out_Image">The image from database</param>
        private void GetImageFromPictureField(ref Contact in_Contact,
            ref string in_DisplayName, out System.Drawing.Image out_Image)
        {

            // The field must exist as a Card-type field. GetValue's result is cast to
            // System.Drawing.Image, so a null value comes back as null while a value of another
            // type throws InvalidCastException. The caller owns any returned image and must
            // dispose it.
            ContactFieldDescriptor contactFieldDescriptor = GetCustomFieldDescriptor(ref in_DisplayName,
                FieldDataType.Card);
            // where don't find the field
            if (contactFieldDescriptor != null)
            {
                try
                {
                    out_Image = (System.Drawing.Image)contactFieldDescriptor.GetValue(in_Contact);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                out_Image = null;
                throw new Exception(string.Format("The Field: {0} is not found.", in_DisplayName));
            }
        }
        /// <summary>
        /// Get the picture from the custom field(picture type)
        /// </summary>
        /// <param name="in_GUID">The unique ID of the contact.</param>
        /// <param name="in_DisplayName">The name of field which is displayed in ACT!</param>
        /// <param name="out_Image">The image from database.</param>
        public void GetImageFromPictureField(ref Guid in_GUID, 
            ref string in_DisplayName, out System.Drawing.Image out_Image)
        {
            // find the reference by GUID
            Contact contact = GetContactReference(ref in_GUID);
            // The GUID is resolved first; an unknown GUID passes a null contact on to the private
            // overload.
            GetImageFromPictureField(ref contact, ref in_DisplayName, out out_Image);            
        }

        #endregion // #region Get Data Function Implementation
        #region Set Data Function Implementation
        /// <summary>
        /// Write the image to a cell of the picture field using the specific contact
        /// </summary>
        /// <param name="in_Contact">Write the image to the picture field of the contact</param>
        /// <param name="in_DisplayName">The name of field which is displayed in ACT!</param>
        /// <param name="in_Image">An image</param>
        private void SetImageToPictureField(ref Contact in_Contact, ref string in_DisplayName, ref System.Drawing.Image in_Image)
        {
            // This writes the value and saves the contact at once, so each image costs its own
            // Update. A missing field or a null image throws, and nothing is written in either
            // case.
            ContactFieldDescriptor contactFieldDescriptor = GetCustomFieldDescriptor(ref in_DisplayName,
                FieldDataType.Card);
            if (contactFieldDescriptor != null && in_Image != null)
            {
                try
                {
                    contactFieldDescriptor.SetValue(in_Contact, in_Image);
                    in_Contact.Update();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                if (contactFieldDescriptor == null)
                {
                    throw new Exception(string.Format("The Field: {0} is not found.", in_DisplayName));
                }
                else if (in_Image == null)
                {
                    throw new Exception("The image is not found.");
                }
            }
        }
        /// <summary>
        /// Write the image to a cell of the picture field using the specific contact
        /// </summary>
        /// <param name="in_GUID">Write the image to the picture field of the contact</param>
        /// <param name="in_DisplayName">The name of field which is displayed in ACT!</param>
        /// <param name="in_Image">An image</param>
        public void SetImageToPictureField(ref Guid in_GUID, ref string in_DisplayName, 
            ref System.Drawing.Image in_Image)
        {
            Contact contact = GetContactReference(ref in_GUID);
            SetImageToPictureField(ref contact, ref in_DisplayName, ref in_Image);     
        }
        #endregion // #region Set Data Function Implementation
        #region ACT! Database Operation Function Implementation
        /// <summary>
        /// Add a picture field to the field list of ACT! database
        /// </summary>
        /// <param name="in_DisplayName">The name of field which is displayed in ACT!</param>
        /// <param name="out_ColumnName">The name of field which is stored in ACT! database</param>
        public bool AddPictureField(ref string in_DisplayName, 
                                    out string out_ColumnName)
        {
            // Attempts are repeated one second apart for as long as AddPictureFieldtoACTDatabase
            // reports an exception. Trace: a first attempt and then retries while i runs from 1 to
            // 7 make eight attempts; the eighth sleep brings i to 8, and the method returns false
            // with MSG_ACT_DATABASE_IS_BUSYING after about 8 seconds.
            logUtil.WriteLine("AddPictureField start");
            bool bExceptionOccurs = false;
            AddPictureFieldtoACTDatabase(ref in_DisplayName, out out_ColumnName,ref bExceptionOccurs);

            int i = 0;
            while (bExceptionOccurs == true)
            {
                Thread.Sleep(1000);
                i++;
                if (i > 7)
                {
                    logUtil.WriteLine("retrying AddPictureField() exceeds 10 times");
                    SetErrorMessage(ACT9MSG_ErrorCode.MSG_ACT_DATABASE_IS_BUSYING);
                    return false;
                }
                logUtil.WriteLine("AddPictureFieldtoACTDatabase fail, retry:" + Convert.ToString(i) + "time(s)");
                AddPictureFieldtoACTDatabase(ref in_DisplayName, out out_ColumnName, ref bExceptionOccurs);
            } // end of while(bExceptionOccurs)
            return true; 
        }
        /// <summary>
        /// This has two paths. A field that does not exist yet is created through AddCustomField,
        /// and its column name is returned. For an existing field, the column name from the lookup
        /// is kept, and under a database lock the Person field whose column name equals the display
        /// name is deleted if one is found. Only exceptions in this second part set
        /// bExceptionOccurs; exceptions from AddCustomField propagate to the caller.
        /// </summary>
        public bool AddPictureFieldtoACTDatabase(ref string in_DisplayName,
            out string out_ColumnName,ref bool bExceptionOccurs)
        {
            bExceptionOccurs = false;
            //if the field is existed, return the column name only
            logUtil.WriteLine("IsCustomFieldExisted");
            // A missing field is created with length 0, and its column name comes from the new
            // descriptor rather than from the lookup.
            if (IsCustomFieldExisted(ref in_DisplayName, FieldDataType.Card, out out_ColumnName) == false)
            {
                logUtil.WriteLine("AddCustomField");
                FieldDescriptor newPictureField = AddCustomField(ref in_DisplayName, FieldDataType.Card, 0);
                logUtil.WriteLine("AddCustomField ok");
                if (newPictureField != null)
                {
                    out_ColumnName = newPictureField.ColumnName;
                    bExceptionOccurs = false;
                    return true;
                }
                else // where the custom field adding doen't work
                {
                    bExceptionOccurs = false;
                    return false;
                }
            }

            // If the lock cannot be taken within about 5.5 seconds, the lookup and delete below
            // run without it; both the catch block and the end of the method call UnlockDatabase.
            if (CanDatabasebeLocked())
            {
                logUtil.WriteLine("LockDatabase");
                m_ActFramework.Database.LockDatabase(DatabaseLockReason.BatchTransaction);
            } // end of CanDatabasebeLocked
            try
            {
                logUtil.WriteLine("FieldDescriptor");
                FieldDescriptor d = new FieldDescriptor(in_DisplayName, RecordType.Person, FieldDataType.Card);
                logUtil.WriteLine("GetFields");
                FieldDescriptorCollection fieldDescriptor = m_ActFramework.Fields.GetFields(RecordType.Person);
                logUtil.WriteLine("FindByColumnName");
                // FindByColumnName is given the display name, so only a field whose stored column
                // name matches that text is deleted. out_ColumnName still holds the value that
                // IsCustomFieldExisted returned.
                FieldDescriptor existingPictureField = fieldDescriptor.FindByColumnName(in_DisplayName);
                logUtil.WriteLine("FindByColumnName ok");
                if (existingPictureField != null)
                {
                    logUtil.WriteLine("Delete picField1");
                    m_ActFramework.Fields.Delete(existingPictureField);
                    logUtil.WriteLine("Delete picField1 ok");
                }
                bExceptionOccurs = false;
            }
            catch (Exception ex)
            {
                bExceptionOccurs = true;
                logUtil.WriteLine("UnlockDatabase");
                logUtil.WriteLine("Exception occurs when AddPictureField :" + ex.Message);                    
                m_ActFramework.Database.UnlockDatabase();
            }
            logUtil.WriteLine("UnlockDatabase");
            m_ActFramework.Database.UnlockDatabase();
            return true;
        } // public bool AddPictureFieldtoACTDatabase(...)

        #endregion // #region ACT! Database Operation Function Implementation

        #region Function defination for ACT!

        /// <summary>
        /// Get all fields of ACT! contact.
        /// 
        /// </summary>
        /// <returns>First field descriptor of ACT! contact field.</returns>
        public ContactFieldDescriptor[] GetFieldDescriptors()
        {
            return m_ActFramework.Contacts.GetContactFieldDescriptors();
        }

        /// <summary>
        /// Just for testing, dump all fields saved by ACT!
        /// </summary>
        public void TestReflection()
        {
            // This takes the type of the FieldID enum and reads each of its public fields through
            // reflection, using an instance made by Assembly.CreateInstance. Every value read is
            // discarded, and nothing is stored.
            FieldID fieldID = FieldID.USER10;
            Type typeField = fieldID.GetType();
            if (typeField.IsEnum)
            {
                FieldInfo[] nameFieldInfos = typeField.GetFields();
                System.Collections.IEnumerator iteratorFieldInfos = nameFieldInfos.GetEnumerator();
                iteratorFieldInfos.Reset();
                while (iteratorFieldInfos.MoveNext())
                {
                    FieldInfo fieldInfo = iteratorFieldInfos.Current as FieldInfo;
                    fieldInfo.GetValue(typeField.Assembly.CreateInstance(typeField.FullName));
                }
            } //if (typeField.)
        }
        #endregion

        #region Get Contact Fields
        /// <summary>
        /// get field value by its field name
        /// </summary>
        /// <param name="CurrentContact"></param>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        private object RetrieveFieldValue(Contact CurrentContact, string FieldName)
        {
            // Field names are qualified as "TABLE.COLUMN", for example "TBL_CONTACT.JOBTITLE".
            // Every caller in this class passes true as the second argument of the descriptor
            // lookup.
            ContactFieldDescriptor fieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            return fieldDescriptor.GetValue(CurrentContact);
        }

        /// <summary>
        /// In these typed overloads a null value becomes "", 0, new DateTime() (1 January 0001) or
        /// false. Any other value is cast directly, so a stored value of a different type throws
        /// InvalidCastException into the public caller's catch.
        /// </summary>
        private void RetrieveFieldValue(Contact CurrentContact, string FieldName, out string OutputValue)
        {
            object objValue = RetrieveFieldValue(CurrentContact, FieldName);
            OutputValue = objValue == null ? string.Empty : (string)objValue;
        }


        private void RetrieveFieldValue(Contact CurrentContact, string FieldName, out int OutputValue)
        {
            object objValue = RetrieveFieldValue(CurrentContact, FieldName);
            OutputValue = objValue == null ? 0 : (int)objValue;
        }
        private void RetrieveFieldValue(Contact CurrentContact, string FieldName, out DateTime OutputValue)
        {
            object objValue = RetrieveFieldValue(CurrentContact, FieldName);
            OutputValue = objValue == null ? new DateTime() : (DateTime)objValue;
        }

        private void RetrieveFieldValue(Contact CurrentContact, string FieldName, out bool OutputValue)
        {
            object objValue = RetrieveFieldValue(CurrentContact, FieldName);
            OutputValue = objValue == null ? false : (bool)objValue;
        }
        /// <summary>
        /// get field value of the specific contact
        /// </summary>
        /// <param name="GUID"></param>
        /// <param name="Fields"></param>
        /// <returns></returns>
        public bool GetContact(ref Guid GUID, ref ACT9ContactFields Fields)
        {
            try
            {
                Contact contact = GetContactReference(ref GUID);

                // The record is filled member by member, so if any lookup throws, the method
                // returns false with Fields partly filled. FullName, Company and the contact type
                // come from Contact properties, and ACCESS_LEVEL comes from VWT_CONTACTACCESS
                // rather than TBL_CONTACT. Each member's declared type picks which
                // RetrieveFieldValue overload is used.
                Fields.FULLNAME = contact.FullName;
                Fields.COMPANYNAME = contact.Company;
                Fields.TYPENUM = contact.ContactType.ToString();
                RetrieveFieldValue(contact, "TBL_CONTACT.CREATEUSERNAME", out Fields.CREATEUSERNAME);
                RetrieveFieldValue(contact, "TBL_CONTACT.EDITUSERNAME", out Fields.EDITUSERNAME);
                RetrieveFieldValue(contact, "TBL_CONTACT.MANAGERUSERNAME", out Fields.MANAGERUSERNAME);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_LINE2", out Fields.BUSINESS_LINE2);
                RetrieveFieldValue(contact, "TBL_CONTACT.BIRTHDATE", out Fields.BIRTHDATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.HOME_LINE3", out Fields.HOME_LINE3);
                RetrieveFieldValue(contact, "TBL_CONTACT.MOBILE_PHONE", out Fields.MOBILE_PHONE);
                RetrieveFieldValue(contact, "TBL_CONTACT.ALTERNATE_PHONE", out Fields.ALTERNATE_PHONE);
                RetrieveFieldValue(contact, "TBL_CONTACT.CONTACTWEBADDRESS", out Fields.CONTACTWEBADDRESS);
                RetrieveFieldValue(contact, "TBL_CONTACT.SPOUSENAME", out Fields.SPOUSENAME);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_PHONE", out Fields.BUSINESS_PHONE);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", out Fields.BUSINESS_COUNTRYNAME);
                RetrieveFieldValue(contact, "TBL_CONTACT.DEPARTMENT", out Fields.DEPARTMENT);
                RetrieveFieldValue(contact, "TBL_CONTACT.FAX_SUFFIX", out Fields.FAX_SUFFIX);
                RetrieveFieldValue(contact, "TBL_CONTACT.NAMESUFFIX", out Fields.NAMESUFFIX);
                RetrieveFieldValue(contact, "TBL_CONTACT.CATEGORY", out Fields.CATEGORY);
                RetrieveFieldValue(contact, "TBL_CONTACT.MOBILE_SUFFIX", out Fields.MOBILE_SUFFIX);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER5", out Fields.USER5);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER3", out Fields.USER3);
                RetrieveFieldValue(contact, "TBL_CONTACT.HOME_LINE1", out Fields.HOME_LINE1);
                RetrieveFieldValue(contact, "TBL_CONTACT.NAMEPREFIX", out Fields.NAMEPREFIX);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_LINE1", out Fields.BUSINESS_LINE1);
                RetrieveFieldValue(contact, "TBL_CONTACT.HOME_CITY", out Fields.HOME_CITY);
                RetrieveFieldValue(contact, "TBL_CONTACT.LASTATTEMPTDATE", out Fields.LASTATTEMPTDATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.LASTRESULTS", out Fields.LASTRESULTS);
                RetrieveFieldValue(contact, "TBL_CONTACT.LASTEMAILDATE", out Fields.LASTEMAILDATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.LASTMEETDATE", out Fields.LASTMEETDATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.PERSONAL_EMAIL", out Fields.PERSONAL_EMAIL);
                RetrieveFieldValue(contact, "TBL_CONTACT.EDITDATE", out Fields.EDITDATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.HOME_PHONE", out Fields.HOME_PHONE);
                RetrieveFieldValue(contact, "TBL_CONTACT.INSTANTMSGID", out Fields.INSTANTMSGID);
                RetrieveFieldValue(contact, "TBL_CONTACT.FIRSTNAME", out Fields.FIRSTNAME);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_SUFFIX", out Fields.BUSINESS_SUFFIX);
                RetrieveFieldValue(contact, "TBL_CONTACT.PAGER_SUFFIX", out Fields.PAGER_SUFFIX);
                RetrieveFieldValue(contact, "TBL_CONTACT.SALUTATION", out Fields.SALUTATION);
                RetrieveFieldValue(contact, "TBL_CONTACT.PAGER_PHONE", out Fields.PAGER_PHONE);
                RetrieveFieldValue(contact, "TBL_CONTACT.LASTNAME", out Fields.LASTNAME);
                RetrieveFieldValue(contact, "TBL_CONTACT.FAX_PHONE", out Fields.FAX_PHONE);
                RetrieveFieldValue(contact, "TBL_CONTACT.HOME_LINE2", out Fields.HOME_LINE2);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_EMAIL", out Fields.BUSINESS_EMAIL);
                RetrieveFieldValue(contact, "TBL_CONTACT.HOME_COUNTRYNAME", out Fields.HOME_COUNTRYNAME);
                RetrieveFieldValue(contact, "TBL_CONTACT.HOME_SUFFIX", out Fields.HOME_SUFFIX);
                RetrieveFieldValue(contact, "TBL_CONTACT.LASTREACHDATE", out Fields.LASTREACHDATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_STATE", out Fields.BUSINESS_STATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.ISIMPORTED", out Fields.ISIMPORTED);
                RetrieveFieldValue(contact, "TBL_CONTACT.REFERREDBY", out Fields.REFERREDBY);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER10", out Fields.USER10);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER7", out Fields.USER7);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER6", out Fields.USER6);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER4", out Fields.USER4);
                RetrieveFieldValue(contact, "TBL_CONTACT.CREATEDATE", out Fields.CREATEDATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER2", out Fields.USER2);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER1", out Fields.USER1);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_CITY", out Fields.BUSINESS_CITY);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_LINE3", out Fields.BUSINESS_LINE3);
                RetrieveFieldValue(contact, "TBL_CONTACT.ISPRIVATE", out Fields.ISPRIVATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER9", out Fields.USER9);
                RetrieveFieldValue(contact, "TBL_CONTACT.USER8", out Fields.USER8);
                RetrieveFieldValue(contact, "TBL_CONTACT.HOME_STATE", out Fields.HOME_STATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.ALTERNATE_SUFFIX", out Fields.ALTERNATE_SUFFIX);
                RetrieveFieldValue(contact, "TBL_CONTACT.JOBTITLE", out Fields.JOBTITLE);
                RetrieveFieldValue(contact, "TBL_CONTACT.LASTLETTERDATE", out Fields.LASTLETTERDATE);
                RetrieveFieldValue(contact, "TBL_CONTACT.HOME_POSTALCODE", out Fields.HOME_POSTALCODE);
                RetrieveFieldValue(contact, "TBL_CONTACT.BUSINESS_POSTALCODE", out Fields.BUSINESS_POSTALCODE);
                RetrieveFieldValue(contact, "TBL_CONTACT.MIDDLENAME", out Fields.MIDDLENAME);
                RetrieveFieldValue(contact, "VWT_CONTACTACCESS.ACCESS_LEVEL", out Fields.ACCESS_LEVEL);
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }
            


        /// <summary>
        /// The opened contact is cached across calls that use the same GUID, so a run of Get/Modify
        /// calls on one contact looks it up only once. Passing a different GUID drops the cached
        /// contact and clears every staged change in m_ModifyFields and the staged image paths.
        /// This means staged modifications only survive while every call uses the same GUID.
        /// </summary>
        private bool OpenExistedContact(ref Guid GUID)
        {
            //close previous contact
            if (m_ExistedContact != null && m_ExistedContact.ID != GUID)
            {
                m_ExistedContact = null;
            }

            if (m_ExistedContact == null)
            {
                // An unknown GUID leaves m_ExistedContact null, so every call retries the lookup
                // and fails with MSG_OPEN_EXISTED_CONTACT_ERROR. Staged changes are cleared
                // whenever a lookup happens, even one that fails.
                m_ExistedContact = GetContactReference(ref GUID);
                if (m_ModifyFields.Count > 0)
                {
                    m_ModifyFields.Clear();
                }
                m_Modify_CardFrontPath = string.Empty;
                m_Modify_CardBackPath = string.Empty;
                m_Modify_LogoPath = string.Empty;
            }

            if ((m_ExistedContact != null) && (m_ModifyFields != null))
            {
                return true;
            }
            else
            {
                SetErrorMessage(ACT9MSG_ErrorCode.MSG_OPEN_EXISTED_CONTACT_ERROR);
                return false;
            }
        }

        /// <summary>
        /// get the string type of field value
        /// </summary>
        /// <param name="in_GUID"></param>
        /// <param name="in_FieldID"></param>
        /// <param name="out_FieldValue"></param>
        /// <returns></returns>
        public bool GetStringFieldValue(ref Guid in_GUID, ulong in_FieldID, out string out_FieldValue)
        {
            try
            {
                if (OpenExistedContact(ref in_GUID) == false)
                {
                    out_FieldValue = string.Empty;
                    return false;
                }

                // The ulong is cast straight to FieldID. Named cases cover the combined and image
                // values; every other value uses its enum name as the column, so FieldID.JOBTITLE
                // reads "TBL_CONTACT.JOBTITLE". A value with no enum name gives its digits as the
                // name.
                FieldID fieldIdentify = (FieldID)in_FieldID;

                switch (fieldIdentify)
                {
                    case FieldID.FULLNAME:
                        out_FieldValue = m_ExistedContact.FullName;
                        break;
                    case FieldID.COMPANYNAME:
                        out_FieldValue = m_ExistedContact.Company;
                        break;
                    case FieldID.TYPENUM:
                        out_FieldValue = m_ExistedContact.ContactType.ToString() ;
                        break;
                    case FieldID.ACCESS_LEVEL:
                        RetrieveFieldValue(m_ExistedContact, "VWT_CONTACTACCESS.ACCESS_LEVEL", out out_FieldValue);
                        break;
                    // Street lines are joined with ", " and empty lines are skipped; the flag
                    // records that something has already been written. Trace: LINE1 "L1", LINE2
                    // empty and LINE3 "L3" give "L1, L3", and city "C", state empty, postal "P"
                    // and country "N" then give "L1, L3;C;;P;N".
                    case FieldID.BUSINESS_ADDRESS:
                        StringBuilder strBusinessAddr = new StringBuilder();
                        bool bBusinessAddrFirst = false;
                        string strBusinessAddrData = string.Empty;
                        //busines_line1
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE1", out strBusinessAddrData);
                        if (strBusinessAddrData.Length > 0)
                        {
                            strBusinessAddr.Append(strBusinessAddrData);
                            strBusinessAddrData = string.Empty;
                            bBusinessAddrFirst = true;
                        }
                        //busines_line2
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE2", out strBusinessAddrData);
                        if (strBusinessAddrData.Length > 0)
                        {
                            strBusinessAddr.AppendFormat("{0}{1}", bBusinessAddrFirst ? ", " : "", strBusinessAddrData);
                            strBusinessAddrData = string.Empty;
                            bBusinessAddrFirst = true;
                        }
                        //busines_line3
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE3", out strBusinessAddrData);
                        if (strBusinessAddrData.Length > 0)
                        {
                            strBusinessAddr.AppendFormat("{0}{1}", bBusinessAddrFirst ? ", " : "", strBusinessAddrData);
                            strBusinessAddrData = string.Empty;
                        }
                        // City, state, postal code and country are always appended after a ";",
                        // even when empty. The result therefore splits into exactly five parts
                        // unless the data holds a ";" of its own, which matches what
                        // AddStringFieldValue and ModifyStringFieldValue parse back: the joined
                        // street lines return as a single LINE1.
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_CITY", out strBusinessAddrData);
                        strBusinessAddr.AppendFormat(";{0}", strBusinessAddrData);
                        strBusinessAddrData = string.Empty;
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_STATE", out strBusinessAddrData);
                        strBusinessAddr.AppendFormat(";{0}", strBusinessAddrData);
                        strBusinessAddrData = string.Empty;
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_POSTALCODE", out strBusinessAddrData);
                        strBusinessAddr.AppendFormat(";{0}", strBusinessAddrData);
                        strBusinessAddrData = string.Empty;
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", out strBusinessAddrData);
                        strBusinessAddr.AppendFormat(";{0}", strBusinessAddrData);
                        strBusinessAddrData = string.Empty;
                        out_FieldValue = strBusinessAddr.ToString();
                        break;
                    // The home address is built in the same format from the HOME_ columns.
                    case FieldID.HOME_ADDRESS:
                        StringBuilder strHomeAddr = new StringBuilder();
                        bool bHomeAddrFirst = false;
                        string strHomeAddrData = string.Empty;
                        //home_line1
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_LINE1", out strHomeAddrData);
                        if (strHomeAddrData.Length > 0)
                        {
                            strHomeAddr.Append(strHomeAddrData);
                            strHomeAddrData = string.Empty;
                            bHomeAddrFirst = true;
                        }
                        //home_line2
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_LINE2", out strHomeAddrData);
                        if (strHomeAddrData.Length > 0)
                        {
                            strHomeAddr.AppendFormat("{0}{1}", bHomeAddrFirst ? ", " : "", strHomeAddrData);
                            strHomeAddrData = string.Empty;
                            bHomeAddrFirst = true;
                        }
                        //home_line3
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_LINE3", out strHomeAddrData);
                        if (strHomeAddrData.Length > 0)
                        {
                            strHomeAddr.AppendFormat("{0}{1}", bHomeAddrFirst ? ", " : "", strHomeAddrData);
                            strHomeAddrData = string.Empty;
                        }
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_CITY", out strHomeAddrData);
                        strHomeAddr.AppendFormat(";{0}", strHomeAddrData);
                        strHomeAddrData = string.Empty;
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_STATE", out strHomeAddrData);
                        strHomeAddr.AppendFormat(";{0}", strHomeAddrData);
                        strHomeAddrData = string.Empty;
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_POSTALCODE", out strHomeAddrData);
                        strHomeAddr.AppendFormat(";{0}", strHomeAddrData);
                        strHomeAddrData = string.Empty;
                        RetrieveFieldValue(m_ExistedContact, "TBL_CONTACT.HOME_COUNTRYNAME", out strHomeAddrData);
                        strHomeAddr.AppendFormat(";{0}", strHomeAddrData);
                        strHomeAddrData = string.Empty;
                        out_FieldValue = strHomeAddr.ToString();
                        break;
                    // The stored image is saved to the temp folder as a JPEG under a name from
                    // GetUniqueFilename and then disposed. Its path is returned and also kept in
                    // m_Get_CardFrontPath, so CloseExistedContact can delete the file.
                    case FieldID.CUST_CARD_FRONT:
                        logUtil.WriteLine("wRITE CUST_CARD_FRONT");
                        System.Drawing.Image contactCardFrontImage;
                        GetImageFromPictureField(ref m_ExistedContact, ref m_DisplayName_CardFront, out contactCardFrontImage);
                        logUtil.WriteLine(m_DisplayName_CardFront);
                        // An empty field returns an empty string and writes no file; a missing
                        // field throws from GetImageFromPictureField, so the method returns false.
                        if (contactCardFrontImage != null)
                        {
                            string fileNameCardFront = GetUniqueFilename(Microsoft.VisualBasic.FileIO.SpecialDirectories.Temp, m_DisplayName_CardFront);
                            logUtil.WriteLine(fileNameCardFront);
                            contactCardFrontImage.Save(fileNameCardFront, System.Drawing.Imaging.ImageFormat.Jpeg);
                            logUtil.WriteLine("SAVE CUST_CARD_FRONT");
                            contactCardFrontImage.Dispose();
                            out_FieldValue = fileNameCardFront;
                            m_Get_CardFrontPath = fileNameCardFront;
                            break;
                        }
                        else
                        {
                            out_FieldValue = string.Empty;
                            break;
                        }
                    // The card back and the logo follow the same export steps, with their paths
                    // kept in m_Get_CardBackPath and m_Get_LogoPath.
                    case FieldID.CUST_CARD_BACK:
                        System.Drawing.Image contactCardBackImage;
                        GetImageFromPictureField(ref m_ExistedContact, ref m_DisplayName_CardBack, out contactCardBackImage);
                        if (contactCardBackImage != null)
                        {
                            string fileNameCardBack = GetUniqueFilename(Microsoft.VisualBasic.FileIO.SpecialDirectories.Temp, m_DisplayName_CardBack);
                            contactCardBackImage.Save(fileNameCardBack, System.Drawing.Imaging.ImageFormat.Jpeg);
                            contactCardBackImage.Dispose();
                            out_FieldValue = fileNameCardBack;
                            m_Get_CardBackPath = fileNameCardBack;
                            break;
                        }
                        else
                        {
                            out_FieldValue = string.Empty;
                            break;
                        }
                    case FieldID.CUST_LOGO:
                        System.Drawing.Image contactLogoImage;
                        GetImageFromPictureField(ref m_ExistedContact, ref m_DisplayName_Logo, out contactLogoImage);
                        if (contactLogoImage != null)
                        {
                            string fileNameLogo = GetUniqueFilename(Microsoft.VisualBasic.FileIO.SpecialDirectories.Temp, m_DisplayName_Logo);
                            contactLogoImage.Save(fileNameLogo, System.Drawing.Imaging.ImageFormat.Jpeg);
                            contactLogoImage.Dispose();
                            out_FieldValue = fileNameLogo;
                            m_Get_LogoPath = fileNameLogo;
                            break;
                        }
                        else
                        {
                            out_FieldValue = string.Empty;
                            break;
                        }
                    default:
                        string columnName = string.Format("TBL_CONTACT.{0}", fieldIdentify.ToString());
                        RetrieveFieldValue(m_ExistedContact, columnName, out out_FieldValue);
                        break;
                }
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                out_FieldValue = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// There are no special cases here: the column is named from the enum value, and a null
        /// value comes back as new DateTime().
        /// </summary>
        public bool GetDateTimeFieldValue(ref Guid GUID, ulong defineFieldID, out DateTime FieldValue)
        {
            try
            {
                if (OpenExistedContact(ref GUID) == false)
                {
                    FieldValue = new DateTime();
                    return false;
                }

                FieldID fieldIdentify = (FieldID)defineFieldID;
                string columnName = string.Format("TBL_CONTACT.{0}", fieldIdentify.ToString());
                RetrieveFieldValue(m_ExistedContact, columnName, out FieldValue);
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                FieldValue = new DateTime();
                return false;
            }
        }
        /// <summary>
        /// Booleans use the same column naming, and a null value comes back as false.
        /// </summary>
        public bool GetBoolFieldValue(ref Guid GUID, ulong defineFieldID, out bool FieldValue)
        {
            try
            {
                if (OpenExistedContact(ref GUID) == false)
                {
                    FieldValue = false;
                    return false;
                }

                FieldID fieldIdentify = (FieldID)defineFieldID;
                string columnName = string.Format("TBL_CONTACT.{0}", fieldIdentify.ToString());
                RetrieveFieldValue(m_ExistedContact, columnName, out FieldValue);
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                FieldValue = false;
                return false;
            }
        }

        /// <summary>
        /// This ends a Get/Modify session. It drops the cached contact, deletes the last temp image
        /// files handed out by GetStringFieldValue, and discards staged changes. The Modify image
        /// paths are not touched here; UpdateModifiedContact clears them, and so does opening the
        /// next contact. Callers must be done with the returned image paths before calling this.
        /// </summary>
        public void CloseExistedContact()
        {
            // Each file is deleted only when its path is non-empty and the file still exists. The
            // stored paths are not reset, so a second call finds the files gone and skips them.
            m_ExistedContact = null;
            if (m_Get_CardFrontPath.Length > 0 && File.Exists(m_Get_CardFrontPath))
            {
                File.Delete(m_Get_CardFrontPath);
            }
            if (m_Get_CardBackPath.Length > 0 && File.Exists(m_Get_CardBackPath))
            {
                File.Delete(m_Get_CardBackPath);
            }
            if (m_Get_LogoPath.Length > 0 && File.Exists(m_Get_LogoPath))
            {
                File.Delete(m_Get_LogoPath);
            }
            if (m_ModifyFields.Count > 0)
            {
                m_ModifyFields.Clear();
            }
        }

        #endregion // #region Get Contact Fields

        #region Add Contact Fields
        /// <summary>
        /// Resolves the descriptor on every call, so each written field costs one descriptor lookup
        /// for this check.
        /// </summary>
        private bool IsReadOnlyField(ref string FieldName)
        {
            ContactFieldDescriptor contactFieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            return contactFieldDescriptor.IsReadOnly;            
        }

        private void AddFieldValue(Contact CurrentContact, string FieldName, Object FieldValue)
        {
            // An empty string is not null, so "" is written and clears the field; this is how the
            // address cases blank LINE2 and LINE3. A bool passed here is boxed and is never null.
            if (FieldValue != null && !IsReadOnlyField(ref FieldName))
            {
                CurrentContact.Fields[FieldName, true] = FieldValue;
            }
        }

        private void AddFieldValue(Contact CurrentContact, string FieldName, DateTime FieldValue)
        {
            DateTime dtTest = new DateTime();
            // new DateTime() (1 January 0001, midnight) stands for "not set", so that value is
            // never written; any other date is written unless the field is read-only.
            if (FieldValue != dtTest && !IsReadOnlyField(ref FieldName))
            {
                CurrentContact.Fields[FieldName, true] = FieldValue;
            }
        }

        /// <summary>
        /// This adds a whole contact in one call from an ACT9ContactFields record. Reference values
        /// set to null are skipped. Of the dates only BIRTHDATE is written, and only when it is
        /// set; the other dates are ignored by this path.
        /// </summary>
        public bool AddContact(ref ACT9ContactFields Fields)
        {
            try
            {
                // This path is independent of m_NewContact: it creates its own contact, runs no
                // duplicate check and writes no images. FullName and Company are assigned as
                // given, without the null check that the other fields get.
                Contact newContact = m_ActFramework.Contacts.CreateContact();
                newContact.FullName = Fields.FULLNAME;
                newContact.Company = Fields.COMPANYNAME;
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_LINE2", Fields.BUSINESS_LINE2);
                AddFieldValue(newContact, "TBL_CONTACT.BIRTHDATE", Fields.BIRTHDATE);
                AddFieldValue(newContact, "TBL_CONTACT.HOME_LINE3", Fields.HOME_LINE3);
                AddFieldValue(newContact, "TBL_CONTACT.MOBILE_PHONE", Fields.MOBILE_PHONE);
                AddFieldValue(newContact, "TBL_CONTACT.ALTERNATE_PHONE", Fields.ALTERNATE_PHONE);
                AddFieldValue(newContact, "TBL_CONTACT.CONTACTWEBADDRESS", Fields.CONTACTWEBADDRESS);
                AddFieldValue(newContact, "TBL_CONTACT.SPOUSENAME", Fields.SPOUSENAME);
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_PHONE", Fields.BUSINESS_PHONE);
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", Fields.BUSINESS_COUNTRYNAME);
                AddFieldValue(newContact, "TBL_CONTACT.DEPARTMENT", Fields.DEPARTMENT);
                AddFieldValue(newContact, "TBL_CONTACT.FAX_SUFFIX", Fields.FAX_SUFFIX);
                AddFieldValue(newContact, "TBL_CONTACT.CATEGORY", Fields.CATEGORY);
                AddFieldValue(newContact, "TBL_CONTACT.MOBILE_SUFFIX", Fields.MOBILE_SUFFIX);
                AddFieldValue(newContact, "TBL_CONTACT.USER5", Fields.USER5);
                AddFieldValue(newContact, "TBL_CONTACT.USER3", Fields.USER3);
                AddFieldValue(newContact, "TBL_CONTACT.HOME_LINE1", Fields.HOME_LINE1);
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_LINE1", Fields.BUSINESS_LINE1);
                AddFieldValue(newContact, "TBL_CONTACT.HOME_CITY", Fields.HOME_CITY);
                AddFieldValue(newContact, "TBL_CONTACT.LASTRESULTS", Fields.LASTRESULTS);
                AddFieldValue(newContact, "TBL_CONTACT.PERSONAL_EMAIL", Fields.PERSONAL_EMAIL);
                AddFieldValue(newContact, "TBL_CONTACT.HOME_PHONE", Fields.HOME_PHONE);
                AddFieldValue(newContact, "TBL_CONTACT.INSTANTMSGID", Fields.INSTANTMSGID);
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_SUFFIX", Fields.BUSINESS_SUFFIX);
                AddFieldValue(newContact, "TBL_CONTACT.PAGER_SUFFIX", Fields.PAGER_SUFFIX);
                AddFieldValue(newContact, "TBL_CONTACT.SALUTATION", Fields.SALUTATION);
                AddFieldValue(newContact, "TBL_CONTACT.PAGER_PHONE", Fields.PAGER_PHONE);
                AddFieldValue(newContact, "TBL_CONTACT.FAX_PHONE", Fields.FAX_PHONE);
                AddFieldValue(newContact, "TBL_CONTACT.HOME_LINE2", Fields.HOME_LINE2);
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_EMAIL", Fields.BUSINESS_EMAIL);
                AddFieldValue(newContact, "TBL_CONTACT.HOME_COUNTRYNAME", Fields.HOME_COUNTRYNAME);
                AddFieldValue(newContact, "TBL_CONTACT.HOME_SUFFIX", Fields.HOME_SUFFIX);                
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_STATE", Fields.BUSINESS_STATE);                
                AddFieldValue(newContact, "TBL_CONTACT.REFERREDBY", Fields.REFERREDBY);
                AddFieldValue(newContact, "TBL_CONTACT.USER10", Fields.USER10);
                AddFieldValue(newContact, "TBL_CONTACT.USER7", Fields.USER7);
                AddFieldValue(newContact, "TBL_CONTACT.USER6", Fields.USER6);
                AddFieldValue(newContact, "TBL_CONTACT.USER4", Fields.USER4);
                AddFieldValue(newContact, "TBL_CONTACT.USER2", Fields.USER2);
                AddFieldValue(newContact, "TBL_CONTACT.USER1", Fields.USER1);
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_CITY", Fields.BUSINESS_CITY);
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_LINE3", Fields.BUSINESS_LINE3);
                // The bool goes to the object overload, where it is never null, so ISPRIVATE is
                // always written unless the field is read-only.
                AddFieldValue(newContact, "TBL_CONTACT.ISPRIVATE", Fields.ISPRIVATE);
                AddFieldValue(newContact, "TBL_CONTACT.USER9", Fields.USER9);
                AddFieldValue(newContact, "TBL_CONTACT.USER8", Fields.USER8);
                AddFieldValue(newContact, "TBL_CONTACT.HOME_STATE", Fields.HOME_STATE);
                AddFieldValue(newContact, "TBL_CONTACT.ALTERNATE_SUFFIX", Fields.ALTERNATE_SUFFIX);
                AddFieldValue(newContact, "TBL_CONTACT.JOBTITLE", Fields.JOBTITLE);                
                AddFieldValue(newContact, "TBL_CONTACT.HOME_POSTALCODE", Fields.HOME_POSTALCODE);
                AddFieldValue(newContact, "TBL_CONTACT.BUSINESS_POSTALCODE", Fields.BUSINESS_POSTALCODE);

                // A single Update saves everything at the end, so an exception before this point
                // leaves nothing saved.
                newContact.Update();
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;                
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }             
        }



        private bool BeforeAddContact()
        {
            // m_NewContact is created lazily on the first Add*FieldValue call, and later calls
            // reuse it until AfterAddContact clears it. A staged contact can therefore gather
            // values across many calls.
            if (m_NewContact == null)
            {
                m_NewContact = m_ActFramework.Contacts.CreateContact();
                m_NewContactGuid = m_NewContact.ID;
            }
            // The ID check guards against m_NewContact no longer matching the ID captured when it
            // was created; on a mismatch MSG_PREPARE_ADDING_CONTACT_ERROR is returned.
            if ((m_NewContact != null) && (m_NewContact.ID == m_NewContactGuid))
            {
                return true;
            }
            else
            {
                SetErrorMessage(ACT9MSG_ErrorCode.MSG_PREPARE_ADDING_CONTACT_ERROR);
                return false;
            }
        }

        public bool AddStringFieldValue(ulong in_FieldID, string in_FieldValue)
        {
            string columnName;
            try
            {
                // Values are only set on the in-memory m_NewContact; nothing reaches the database
                // until UpdateNewContact.
                if (BeforeAddContact() == false)
                {
                    return false;
                }

                FieldID fieldIdentify = (FieldID)in_FieldID;

                switch (fieldIdentify)
                {
                    case FieldID.FULLNAME:
                        // FilterStringSize cuts the value to the field's StringSizeAttribute size
                        // before it is assigned.
                        m_NewContact.FullName = FilterStringSize("TBL_CONTACT.FULLNAME", ref in_FieldValue);
                        break;
                    case FieldID.COMPANYNAME:
                        m_NewContact.Company = FilterStringSize("TBL_CONTACT.COMPANYNAME", ref in_FieldValue);
                        break;
                    case FieldID.BUSINESS_ADDRESS:
                        // Parsing works from the end: the last four parts are country, postal
                        // code, state and city, and everything before them forms LINE1. With fewer
                        // than five parts nothing is written and MSG_ILLEGAL_ADDRESS_VALUE is
                        // returned.
                        string[] BusinessString = in_FieldValue.Split(';');
                        int iBusinessStringLength = BusinessString.Length;
                        if (iBusinessStringLength >= 5)
                        {
                            AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", FilterStringSize("TBL_CONTACT.BUSINESS_COUNTRYNAME",
                                 ref BusinessString[iBusinessStringLength - 1]));
                            AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_POSTALCODE", FilterStringSize("TBL_CONTACT.BUSINESS_POSTALCODE",
                                 ref BusinessString[iBusinessStringLength - 2]));
                            AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_STATE", FilterStringSize("TBL_CONTACT.BUSINESS_STATE",
                                 ref BusinessString[iBusinessStringLength - 3]));
                            AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_CITY", FilterStringSize("TBL_CONTACT.BUSINESS_CITY",
                                 ref BusinessString[iBusinessStringLength - 4]));
                            if (iBusinessStringLength == 5)
                            {
                                AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_LINE1", FilterStringSize("TBL_CONTACT.BUSINESS_LINE1",
                                     ref BusinessString[iBusinessStringLength - 5]));
                            }
                            else if (iBusinessStringLength > 5)
                            {
                                StringBuilder BusinessLine1AddrBuilder = new StringBuilder();
                                // Leading parts are concatenated without a separator. Trace:
                                // "A;B;C;S;P;N" gives n = 6; i = 6 appends part 0 "A" and i = 5
                                // appends part 1 "B", so LINE1 is "AB", and it is then cut to the
                                // field size through the int overload of FilterStringSize.
                                for (int i = iBusinessStringLength; i >= 5; i--)
                                {
                                    BusinessLine1AddrBuilder.Append(BusinessString[iBusinessStringLength - i]);
                                }
                                AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_LINE1",
                                    BusinessLine1AddrBuilder.ToString(0,
                                        FilterStringSize("TBL_CONTACT.BUSINESS_LINE1", BusinessLine1AddrBuilder.Length)));
                            }
                            // LINE2 and LINE3 are written as empty strings, so street lines
                            // already on the contact do not survive next to the new LINE1.
                            AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_LINE2", "");
                            AddFieldValue(m_NewContact, "TBL_CONTACT.BUSINESS_LINE3", "");
                        }
                        else
                        {
                            SetErrorMessage(ACT9MSG_ErrorCode.MSG_ILLEGAL_ADDRESS_VALUE);
                            return false;
                        }
                        break;
                    case FieldID.HOME_ADDRESS:
                        string[] HomeString = in_FieldValue.Split(';');
                        int iHomeStringLength = HomeString.Length;
                        if (iHomeStringLength >= 5)
                        {
                            AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_COUNTRYNAME", FilterStringSize("TBL_CONTACT.HOME_COUNTRYNAME",
                                 ref HomeString[iHomeStringLength - 1]));
                            AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_POSTALCODE", FilterStringSize("TBL_CONTACT.HOME_POSTALCODE",
                                 ref HomeString[iHomeStringLength - 2]));
                            AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_STATE", FilterStringSize("TBL_CONTACT.HOME_STATE",
                                 ref HomeString[iHomeStringLength - 3]));
                            AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_CITY", FilterStringSize("TBL_CONTACT.HOME_CITY",
                                 ref HomeString[iHomeStringLength - 4]));
                            if (iHomeStringLength == 5)
                            {
                                AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_LINE1", FilterStringSize("TBL_CONTACT.HOME_LINE1",
                                     ref HomeString[iHomeStringLength - 5]));
                            }
                            else if (iHomeStringLength > 5)
                            {
                                StringBuilder HomeLine1AddrBuilder = new StringBuilder();
                                for (int i = iHomeStringLength; i >= 5; i--)
                                {
                                    HomeLine1AddrBuilder.Append(HomeString[iHomeStringLength - i]);
                                }
                                AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_LINE1",
                                    HomeLine1AddrBuilder.ToString(0,
                                        FilterStringSize("TBL_CONTACT.HOME_LINE1", HomeLine1AddrBuilder.Length)));
                            }
                            AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_LINE2", "");
                            AddFieldValue(m_NewContact, "TBL_CONTACT.HOME_LINE3", "");
                        }
                        else
                        {
                            SetErrorMessage(ACT9MSG_ErrorCode.MSG_ILLEGAL_ADDRESS_VALUE);
                            return false;
                        }
                        break;
                    // Only the path is kept here. UpdateNewContact loads the file later and skips
                    // any path that no longer exists at that time.
                    case FieldID.CUST_CARD_FRONT:
                        m_Add_CardFrontPath = in_FieldValue;
                        break;
                    case FieldID.CUST_CARD_BACK:
                        m_Add_CardBackPath = in_FieldValue;
                        break;
                    case FieldID.CUST_LOGO:
                        m_Add_LogoPath = in_FieldValue;
                        break;
                    default:
                        // Other IDs use their enum name as the column and are cut to the field
                        // size, just as GetStringFieldValue reads them.
                        columnName = string.Format("TBL_CONTACT.{0}", fieldIdentify.ToString());
                        AddFieldValue(m_NewContact, columnName, FilterStringSize(columnName, ref in_FieldValue));
                        break;
                }
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }

        }

        public bool AddDateTimeFieldValue(ulong defineFieldID, DateTime FieldValue)
        {
            try
            {
                if (BeforeAddContact() == false)
                {
                    return false;
                }

                FieldID fieldIdentify = (FieldID)defineFieldID;
                string columnName = string.Format("TBL_CONTACT.{0}", fieldIdentify.ToString());
                // A default DateTime is skipped by AddFieldValue, so it cannot be used to clear a
                // date.
                AddFieldValue(m_NewContact, columnName, FieldValue);
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }

        public bool AddBoolFieldValue(ulong defineFieldID, bool FieldValue)
        {
            try
            {
                if (BeforeAddContact() == false)
                {
                    return false;
                }

                FieldID fieldIdentify = (FieldID)defineFieldID;
                string columnName = string.Format("TBL_CONTACT.{0}", fieldIdentify.ToString());
                // The bool is boxed into the object overload, so it is always written unless the
                // field is read-only.
                AddFieldValue(m_NewContact, columnName, FieldValue);
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }

        public bool UpdateNewContact(out Guid GUID, bool bCheckDuplicate)
        {
            try
            {
                // A pending contact must exist and still carry its captured ID; otherwise the
                // method returns MSG_ADD_CONTACT_ERROR with Guid.Empty and clears the staged image
                // paths.
                if (m_NewContact != null && m_NewContact.ID == m_NewContactGuid)
                {
                    GUID = m_NewContact.ID;
                    bool bGotDuplicate = false;
                    if (bCheckDuplicate)
                    {
                        // The duplicate check runs on the unsaved contact before anything is
                        // written.
                        bGotDuplicate = m_ActFramework.Contacts.HasDuplicates(m_NewContact, true);
                    }

                    // bGotDuplicate can only become true when bCheckDuplicate is set, so this
                    // condition reduces to "no duplicate was found".
                    if ((bGotDuplicate == false && bCheckDuplicate == true) || (!bCheckDuplicate))
                    {   // only update contact when 1.result of checking duplicate is false, but need check 
                        // 2. don't check duplicate contact
                        m_NewContact.Update();
                        // for image
                        System.Drawing.Image contactImage;
                        // Images are written only after the contact itself has been saved, and
                        // each one calls Update again. Image.FromFile keeps the file open until
                        // the image is disposed, which is why each load is paired with Dispose in
                        // a finally block.
                        if (m_Add_CardFrontPath.Length > 0 && File.Exists(m_Add_CardFrontPath))
                        {
                            contactImage = System.Drawing.Image.FromFile(m_Add_CardFrontPath);
                            try
                            {
                                SetImageToPictureField(ref m_NewContact, ref m_DisplayName_CardFront, ref contactImage);
                            }
                            finally
                            {
                                contactImage.Dispose();
                            }
                        }
                        if (m_Add_CardBackPath.Length > 0 && File.Exists(m_Add_CardBackPath))
                        {
                            contactImage = System.Drawing.Image.FromFile(m_Add_CardBackPath);
                            try
                            {
                                SetImageToPictureField(ref m_NewContact, ref m_DisplayName_CardBack, ref contactImage);
                            }
                            finally
                            {
                                contactImage.Dispose();
                            }
                        }
                        if (m_Add_LogoPath.Length > 0 && File.Exists(m_Add_LogoPath))
                        {
                            contactImage = System.Drawing.Image.FromFile(m_Add_LogoPath);
                            try
                            {
                                SetImageToPictureField(ref m_NewContact, ref m_DisplayName_Logo, ref contactImage);
                            }
                            finally
                            {
                                contactImage.Dispose();
                            }
                        }

                    }//end 

                    // The staged paths are cleared whether or not the contact was saved, so a
                    // retry after a duplicate must stage its images again.
                    m_Add_CardFrontPath = string.Empty;
                    m_Add_CardBackPath = string.Empty;
                    m_Add_LogoPath = string.Empty;
                    new ISWin32API().PostMessage();

                    // On a duplicate, GUID already holds the ID of the unsaved contact and
                    // m_NewContact stays pending until AfterAddContact, so a second
                    // UpdateNewContact with bCheckDuplicate false would save it.
                    if (bGotDuplicate)
                    {
                        if (bCheckDuplicate)
                        {
                            SetErrorMessage(ACT9MSG_ErrorCode.MSG_RECORD_DUPLICATE);
                            return false;
                        }
                    }

                    SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                    return true;
                }//end if 
                else
                {
                    GUID = Guid.Empty;
                    m_Add_CardFrontPath = string.Empty;
                    m_Add_CardBackPath = string.Empty;
                    m_Add_LogoPath = string.Empty;
                    SetErrorMessage(ACT9MSG_ErrorCode.MSG_ADD_CONTACT_ERROR);
                    return false;
                }

            }//end try
            catch (Exception ex)
            {
                // An exception from an image write comes after the contact has been saved, yet the
                // caller still receives Guid.Empty.
                m_Add_CardFrontPath = string.Empty;
                m_Add_CardBackPath = string.Empty;
                m_Add_LogoPath = string.Empty;
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                GUID = Guid.Empty;
                return false;
            }

        }

        public void AfterAddContact()
        {
            // This ends the add session. Without it, the next Add*FieldValue call would reuse and
            // change the contact that was just saved.
            m_NewContactGuid = Guid.Empty;
            m_NewContact = null;
        }

        public bool IsAddingNewContact()
        {
            // This reports true from the first Add*FieldValue call until AfterAddContact,
            // including after UpdateNewContact has saved the contact.
            if (m_NewContact != null && m_NewContact.ID == m_NewContactGuid)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        #endregion

        #region Modify Contact Fields
        private void UpdateFieldValue(ref Contact CurrentContact, string FieldName, Object FieldValue, FieldType type)
        {
            // A key that was never staged reads as null from the Hashtable, so untouched fields
            // are skipped.
            if (FieldValue == null)
            {
                return;
            }
            // A default DateTime counts as "not set" and is skipped, as in AddFieldValue.
            if (type == FieldType.DateTime)
            {
                DateTime dtTest = new DateTime();
                if ((DateTime)FieldValue == dtTest)
                {
                    return;
                }
            }
            ContactFieldDescriptor contactFieldDescriptor = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            // Read-only fields are skipped without error. Each field that is written is saved at
            // once through Update, so an exception part-way through leaves the earlier fields
            // saved.
            if (!contactFieldDescriptor.IsReadOnly)
            {
                switch (type)
                {
                    case FieldType.Boolean:
                        contactFieldDescriptor.SetValue(CurrentContact, (bool)FieldValue);
                        break;
                    case FieldType.DateTime:
                        contactFieldDescriptor.SetValue(CurrentContact, (DateTime)FieldValue);
                        break;
                    case FieldType.Int32:
                        contactFieldDescriptor.SetValue(CurrentContact, (int)FieldValue);
                        break;
                    case FieldType.String:
                        contactFieldDescriptor.SetValue(CurrentContact, (string)FieldValue);
                        break;
                    default:
                        contactFieldDescriptor.SetValue(CurrentContact, FieldValue);
                        break;
                }

                CurrentContact.Update();
            }//end if

        }
        private bool UpdateFields()
        {
            try
            {
                // Without a cached contact the method reports MSG_MODIFY_CONTACT_ERROR.
                if (m_ExistedContact != null)
                {
                    // This first Update saves FullName and Company, which ModifyStringFieldValue
                    // sets directly on the cached contact rather than staging.
                    m_ExistedContact.Update();
                    // Only the keys listed in this method are read; a value staged under any other
                    // key, such as a date other than BIRTHDATE, is never written.
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE2", m_ModifyFields["BUSINESS_LINE2"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BIRTHDATE", m_ModifyFields["BIRTHDATE"], FieldType.DateTime);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_LINE3", m_ModifyFields["HOME_LINE3"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.MOBILE_PHONE", m_ModifyFields["MOBILE_PHONE"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.ALTERNATE_PHONE", m_ModifyFields["ALTERNATE_PHONE"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.CONTACTWEBADDRESS", m_ModifyFields["CONTACTWEBADDRESS"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.SPOUSENAME", m_ModifyFields["SPOUSENAME"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_PHONE", m_ModifyFields["BUSINESS_PHONE"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_COUNTRYNAME", m_ModifyFields["BUSINESS_COUNTRYNAME"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.DEPARTMENT", m_ModifyFields["DEPARTMENT"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.FAX_SUFFIX", m_ModifyFields["FAX_SUFFIX"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.CATEGORY", m_ModifyFields["CATEGORY"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.MOBILE_SUFFIX", m_ModifyFields["MOBILE_SUFFIX"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER5", m_ModifyFields["USER5"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER3", m_ModifyFields["USER3"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_LINE1", m_ModifyFields["HOME_LINE1"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE1", m_ModifyFields["BUSINESS_LINE1"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_CITY", m_ModifyFields["HOME_CITY"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.LASTRESULTS", m_ModifyFields["LASTRESULTS"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.PERSONAL_EMAIL", m_ModifyFields["PERSONAL_EMAIL"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_PHONE", m_ModifyFields["HOME_PHONE"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.INSTANTMSGID", m_ModifyFields["INSTANTMSGID"], FieldType.String);

                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_SUFFIX", m_ModifyFields["BUSINESS_SUFFIX"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.PAGER_SUFFIX", m_ModifyFields["PAGER_SUFFIX"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.SALUTATION", m_ModifyFields["SALUTATION"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.PAGER_PHONE", m_ModifyFields["PAGER_PHONE"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.FAX_PHONE", m_ModifyFields["FAX_PHONE"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_LINE2", m_ModifyFields["HOME_LINE2"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_EMAIL", m_ModifyFields["BUSINESS_EMAIL"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_COUNTRYNAME", m_ModifyFields["HOME_COUNTRYNAME"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_SUFFIX", m_ModifyFields["HOME_SUFFIX"], FieldType.String);                    
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_STATE", m_ModifyFields["BUSINESS_STATE"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.REFERREDBY", m_ModifyFields["REFERREDBY"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER10", m_ModifyFields["USER10"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER7", m_ModifyFields["USER7"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER6", m_ModifyFields["USER6"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER4", m_ModifyFields["USER4"], FieldType.String);                    
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER2", m_ModifyFields["USER2"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER1", m_ModifyFields["USER1"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_CITY", m_ModifyFields["BUSINESS_CITY"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_LINE3", m_ModifyFields["BUSINESS_LINE3"], FieldType.String);
                    // ISPRIVATE is written only for Person contacts; any other contact type skips
                    // it.
                    if (m_ExistedContact.ContactType == ContactType.Person)
                    {
                        UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.ISPRIVATE", m_ModifyFields["ISPRIVATE"], FieldType.Boolean);
                    }
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER9", m_ModifyFields["USER9"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.USER8", m_ModifyFields["USER8"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_STATE", m_ModifyFields["HOME_STATE"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.ALTERNATE_SUFFIX", m_ModifyFields["ALTERNATE_SUFFIX"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.JOBTITLE", m_ModifyFields["JOBTITLE"], FieldType.String);                    
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.HOME_POSTALCODE", m_ModifyFields["HOME_POSTALCODE"], FieldType.String);
                    UpdateFieldValue(ref m_ExistedContact, "TBL_CONTACT.BUSINESS_POSTALCODE", m_ModifyFields["BUSINESS_POSTALCODE"], FieldType.String);

                    return true;

                }//end if
                else
                {
                    SetErrorMessage(ACT9MSG_ErrorCode.MSG_MODIFY_CONTACT_ERROR);
                    return false;
                }
            }//end try
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }


        }
        private ushort GetSizeOfStringField(ref ContactFieldDescriptor field)
        {
            // The attribute is matched by type name and then cast. The first match gives the size,
            // and the method returns 0 when no attribute matches.
            ushort size = 0;
            for (int i = 0; i < field.Attributes.Count; i++)
            {
                if (field.Attributes[i].GetType().Name.Equals("StringSizeAttribute"))
                {
                    Act.Framework.MutableEntities.StringSizeAttribute sizeAttribute = (Act.Framework.MutableEntities.StringSizeAttribute)field.Attributes[i];
                    size = sizeAttribute.Size;
                    break;
                }
            }
            return size;
        }

        private string FilterStringSize(string FieldName, ref string FieldValue)
        {
            ContactFieldDescriptor cfd = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            ushort fieldSize = GetSizeOfStringField(ref cfd);
            // For a field of size 10, a 12-character value "ABCDEFGHIJKL" is cut to "ABCDEFGHIJ";
            // a value at or under the size is returned unchanged.
            if (FieldValue.Length > fieldSize)
            {
                return FieldValue.Substring(0, fieldSize);
            }
            else
            {
                return FieldValue;
            }
        }

        private int FilterStringSize(string FieldName, int StringLength)
        {
            ContactFieldDescriptor cfd = m_ActFramework.Contacts.GetContactFieldDescriptor(FieldName, true);
            ushort fieldSize = GetSizeOfStringField(ref cfd);
            // This overload returns the length to keep rather than a string, so callers can cut a
            // StringBuilder with ToString(0, length).
            if (StringLength > fieldSize)
            {
                return fieldSize;
            }
            else
            {
                return StringLength;
            }
        }

        public bool ModifyStringFieldValue(ref Guid in_GUID, ulong in_FieldID, string in_FieldValue)
        {
            string columnName;
            try
            {
                // Opening by GUID also clears anything staged for a different contact, so every
                // Modify call in one session must use the same GUID.
                if (OpenExistedContact(ref in_GUID) == false)
                {
                    return false;
                }
                FieldID fieldIdentify = (FieldID)in_FieldID;

                switch (fieldIdentify)
                {
                    // FullName and Company are set on the cached contact at once and saved by the
                    // first Update in UpdateFields, not through m_ModifyFields.
                    case FieldID.FULLNAME:
                        m_ExistedContact.FullName = FilterStringSize("TBL_CONTACT.FULLNAME", ref in_FieldValue);
                        break;
                    case FieldID.COMPANYNAME:
                        m_ExistedContact.Company = FilterStringSize("TBL_CONTACT.COMPANYNAME", ref in_FieldValue);
                        break;
                    case FieldID.BUSINESS_ADDRESS:
                        // The address parse matches AddStringFieldValue, but the parts are staged
                        // under bare column names, the keys that UpdateFields reads; a later call
                        // for the same key replaces the earlier value.
                        string[] BusinessString = in_FieldValue.Split(';');
                        int iBusinessStringLength = BusinessString.Length;
                        if (iBusinessStringLength >= 5)
                        {
                            m_ModifyFields["BUSINESS_COUNTRYNAME"] = FilterStringSize("TBL_CONTACT.BUSINESS_COUNTRYNAME",
                                 ref BusinessString[iBusinessStringLength - 1]);
                            m_ModifyFields["BUSINESS_POSTALCODE"] = FilterStringSize("TBL_CONTACT.BUSINESS_POSTALCODE",
                                 ref BusinessString[iBusinessStringLength - 2]);
                            m_ModifyFields["BUSINESS_STATE"] = FilterStringSize("TBL_CONTACT.BUSINESS_STATE",
                                 ref BusinessString[iBusinessStringLength - 3]);
                            m_ModifyFields["BUSINESS_CITY"] = FilterStringSize("TBL_CONTACT.BUSINESS_CITY",
                                 ref BusinessString[iBusinessStringLength - 4]);
                            if (iBusinessStringLength == 5)
                            {
                                m_ModifyFields["BUSINESS_LINE1"] = FilterStringSize("TBL_CONTACT.BUSINESS_LINE1",
                                     ref BusinessString[iBusinessStringLength - 5]);
                            }
                            else if (iBusinessStringLength > 5)
                            {
                                StringBuilder BusinessLine1AddrBuilder = new StringBuilder();
                                // As in AddStringFieldValue, leading parts are concatenated
                                // without a separator, so "A;B;C;S;P;N" stages LINE1 as "AB".
                                for (int i = iBusinessStringLength; i >= 5; i--)
                                {
                                    BusinessLine1AddrBuilder.Append(BusinessString[iBusinessStringLength - i]);
                                }
                                m_ModifyFields["BUSINESS_LINE1"] = BusinessLine1AddrBuilder.ToString(0,
                                        FilterStringSize("TBL_CONTACT.BUSINESS_LINE1", BusinessLine1AddrBuilder.Length));
                            }
                            m_ModifyFields["BUSINESS_LINE2"] = "";
                            m_ModifyFields["BUSINESS_LINE3"] = "";
                        }
                        else
                        {
                            SetErrorMessage(ACT9MSG_ErrorCode.MSG_ILLEGAL_ADDRESS_VALUE);
                            return false;
                        }
                        break;
                    case FieldID.HOME_ADDRESS:
                        string[] HomeString = in_FieldValue.Split(';');
                        int iHomeStringLength = HomeString.Length;
                        if (iHomeStringLength >= 5)
                        {
                            m_ModifyFields["HOME_COUNTRYNAME"] = FilterStringSize("TBL_CONTACT.HOME_COUNTRYNAME",
                                 ref HomeString[iHomeStringLength - 1]);
                            m_ModifyFields["HOME_POSTALCODE"] = FilterStringSize("TBL_CONTACT.HOME_POSTALCODE",
                                 ref HomeString[iHomeStringLength - 2]);
                            m_ModifyFields["HOME_STATE"] = FilterStringSize("TBL_CONTACT.HOME_STATE",
                                 ref HomeString[iHomeStringLength - 3]);
                            m_ModifyFields["HOME_CITY"] = FilterStringSize("TBL_CONTACT.HOME_CITY",
                                 ref HomeString[iHomeStringLength - 4]);
                            if (iHomeStringLength == 5)
                            {
                                m_ModifyFields["HOME_LINE1"] = FilterStringSize("TBL_CONTACT.HOME_LINE1",
                                     ref HomeString[iHomeStringLength - 5]);
                            }
                            else if (iHomeStringLength > 5)
                            {
                                StringBuilder HomeLine1AddrBuilder = new StringBuilder();
                                for (int i = iHomeStringLength; i >= 5; i--)
                                {
                                    HomeLine1AddrBuilder.Append(HomeString[iHomeStringLength - i]);
                                }
                                m_ModifyFields["HOME_LINE1"] = HomeLine1AddrBuilder.ToString(0,
                                        FilterStringSize("TBL_CONTACT.HOME_LINE1", HomeLine1AddrBuilder.Length));
                            }
                            m_ModifyFields["HOME_LINE2"] = "";
                            m_ModifyFields["HOME_LINE3"] = "";
                        }
                        else
                        {
                            SetErrorMessage(ACT9MSG_ErrorCode.MSG_ILLEGAL_ADDRESS_VALUE);
                            return false;
                        }
                        break;
                    // Image paths are kept until UpdateModifiedContact, which loads each file that
                    // still exists and then clears all three.
                    case FieldID.CUST_CARD_FRONT:
                        m_Modify_CardFrontPath = in_FieldValue;
                        break;
                    case FieldID.CUST_CARD_BACK:
                        m_Modify_CardBackPath = in_FieldValue;
                        break;
                    case FieldID.CUST_LOGO:
                        m_Modify_LogoPath = in_FieldValue;
                        break;
                    default:
                        // The key is the bare enum name, for example "JOBTITLE", while the size
                        // check uses "TBL_CONTACT.JOBTITLE"; the key must match one of the names
                        // in UpdateFields to be written.
                        columnName = fieldIdentify.ToString();
                        m_ModifyFields[columnName] = FilterStringSize(string.Format("TBL_CONTACT.{0}", columnName), ref in_FieldValue);
                        break;
                }

                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }//end try
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }

        public bool ModifyDateTimeFieldValue(ref Guid GUID, ulong defineFieldID, DateTime FieldValue)
        {
            try
            {
                if (OpenExistedContact(ref GUID) == false)
                {
                    return false;
                }

                FieldID fieldIdentify = (FieldID)defineFieldID;
                // The date is staged under the enum name, but UpdateFields reads only the
                // BIRTHDATE key for dates.
                m_ModifyFields[fieldIdentify.ToString()] = FieldValue;
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }

        public bool ModifyBoolFieldValue(ref Guid GUID, ulong defineFieldID, bool FieldValue)
        {
            try
            {
                if (OpenExistedContact(ref GUID) == false)
                {
                    return false;
                }
                FieldID fieldIdentify = (FieldID)defineFieldID;
                // The bool is staged under the enum name; UpdateFields reads only ISPRIVATE, and
                // only for Person contacts.
                m_ModifyFields[fieldIdentify.ToString()] = FieldValue;
                SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                return true;
            }
            catch (Exception ex)
            {
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }

        public bool UpdateModifiedContact(ref Guid GUID)
        {
            try
            {
                // The cached contact must be the one opened for this GUID by an earlier Get or
                // Modify call; otherwise nothing is written and MSG_MODIFY_CONTACT_ERROR is
                // returned.
                if (m_ExistedContact != null && m_ExistedContact.ID == GUID)
                {
                    //Update fields
                    bool bUpdateStatus = UpdateFields();
                    //Update images
                    System.Drawing.Image contactImage;
                    // Images are written even when UpdateFields has failed, each with its own
                    // Update. FromFile keeps the file open until Dispose runs in the finally
                    // block.
                    if (m_Modify_CardFrontPath.Length > 0 && File.Exists(m_Modify_CardFrontPath))
                    {
                        contactImage = System.Drawing.Image.FromFile(m_Modify_CardFrontPath);
                        try
                        {
                            SetImageToPictureField(ref m_ExistedContact, ref m_DisplayName_CardFront, ref contactImage);
                        }
                        finally
                        {
                            contactImage.Dispose();
                        }
                    }
                    if (m_Modify_CardBackPath.Length > 0 && File.Exists(m_Modify_CardBackPath))
                    {
                        contactImage = System.Drawing.Image.FromFile(m_Modify_CardBackPath);
                        try
                        {
                            SetImageToPictureField(ref m_ExistedContact, ref m_DisplayName_CardBack, ref contactImage);
                        }
                        finally
                        {
                            contactImage.Dispose();
                        }
                    }
                    if (m_Modify_LogoPath.Length > 0 && File.Exists(m_Modify_LogoPath))
                    {
                        contactImage = System.Drawing.Image.FromFile(m_Modify_LogoPath);
                        try
                        {
                            SetImageToPictureField(ref m_ExistedContact, ref m_DisplayName_Logo, ref contactImage);
                        }
                        finally
                        {
                            contactImage.Dispose();
                        }
                    }

                    // The image paths are cleared here, but m_ModifyFields is not, so calling this
                    // again before CloseExistedContact writes the same staged values once more.
                    m_Modify_CardFrontPath = string.Empty;
                    m_Modify_CardBackPath = string.Empty;
                    m_Modify_LogoPath = string.Empty;
                    // A failure in UpdateFields has already stored the exception text; this call
                    // replaces only the code, with MSG_MODIFY_CONTACT_ERROR.
                    if (bUpdateStatus == false)
                    {
                        SetErrorMessage(ACT9MSG_ErrorCode.MSG_MODIFY_CONTACT_ERROR);
                    }
                    else
                    {
                        SetErrorMessage(ACT9MSG_ErrorCode.NONE);
                    }
                    new ISWin32API().PostMessage();
                    return bUpdateStatus;
                }
                else
                {
                    SetErrorMessage(ACT9MSG_ErrorCode.MSG_MODIFY_CONTACT_ERROR);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // On an exception the staged image paths are dropped, while m_ModifyFields keeps
                // its values until the contact is closed or another GUID is opened.
                m_Modify_CardFrontPath = string.Empty;
                m_Modify_CardBackPath = string.Empty;
                m_Modify_LogoPath = string.Empty;
                m_ErrorMessage = ex.Message;
                m_ErrorCode = ACT9MSG_ErrorCode.NONE;
                return false;
            }
        }
        #endregion
    }
}
