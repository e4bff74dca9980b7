/*
 * Stores player settings in a prefs adaptor and mirrors the ones written through the *Cloud
 * methods into a typed cloud document. Initialise loads the saved key list, synced timestamp and
 * pending flag, runs the install and version hooks, and picks a document manager; until it has
 * run, Update, pause and quit do nothing. Each cloud write records the key's type and marks
 * changes as pending, which Update turns into an upload once per period. Synchronise checks the
 * stored document against the last synced timestamp, then uploads, marks the data synced, or moves
 * CloudActionRequired to a state the game resolves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using BrivaRo;
using EvneDor;
using EvneDor.CloudDocument.Core;
using EvneDor.CloudDocument.CloudDocumentManager;

namespace FFCloudUser
{
    /// <summary>
    /// Player settings kept through a prefs adaptor. Keys written through the *Cloud methods also
    /// make up the cloud document, which is synchronised with the cloud document store every
    /// CloudSyncPeriod seconds.
    /// </summary>
    public class UserBase<T> : SingletonMonoBehaviour<T> where T : UserBase<T>
    {
        /// <summary>
        /// Keys this class uses for its own bookkeeping; they live in the same prefs adaptor as the
        /// player's settings.
        /// </summary>
        const string kKey_DataVersion = "UserBase.LocalDataStructureVersion";
        /// <summary>
        /// Holds a JSON object that maps each cloud key to a type name from s_TypeNames, e.g.
        /// {"Coins":"int"}.
        /// </summary>
        const string kKey_CloudKeys = "UserBase.CloudKeys";
        const string kKey_SyncedTimestamp = "UserBase.CloudSyncedTimestamp";
        /// <summary>
        /// Time of the latest local cloud change, written by OnCloudDataChanged; it becomes the
        /// timestamp of the local document.
        /// </summary>
        const string kKey_LocalTimestamp = "UserBase.CloudLocalTimestamp";
        /// <summary>
        /// Saves m_CloudChangesPending so that an unsent change still triggers an upload after a
        /// restart.
        /// </summary>
        const string kKey_ChangesPending = "UserBase.CloudChangesPending";

        /// <summary>
        /// The only value types the key list can name; TypeName turns any other type into "string",
        /// and LoadCloudState drops unknown names.
        /// </summary>
        static readonly Dictionary<string, Type> s_TypeNames = new Dictionary<string, Type> {
            { "int", typeof(int) }, { "long", typeof(long) }, { "bool", typeof(bool) },
            { "float", typeof(float) }, { "double", typeof(double) }, { "string", typeof(string) },
        };

        ILogHandler m_LogHandler;
        /// <summary>
        /// Backing store for every setting; it is null until Initialise, and Update and the pause
        /// and quit handlers check for that.
        /// </summary>
        IPlayerPrefsAdaptor m_Prefs;
        CloudDocumentManager m_CloudDocumentManager;

        /// <summary>
        /// The keys of the local cloud document, with the type of each value.
        /// </summary>
        Dictionary<string, Type> m_CloudKeys = new Dictionary<string, Type>();
        /// <summary>
        /// Types registered through AddCloudKeyValidation; they take precedence over m_CloudKeys in
        /// ValidateContent and live in memory only, so they must be registered again in each
        /// session.
        /// </summary>
        Dictionary<string, Type> m_CloudKeyValidation = new Dictionary<string, Type>();

        /// <summary>
        /// Timestamp of the stored document that the local data was last equal to; 0 before the
        /// first synchronisation.
        /// </summary>
        long m_SyncedTimestamp;
        /// <summary>
        /// Mirrors the pending pref: set by any cloud write, cleared by an upload or MarkSynced.
        /// </summary>
        bool m_CloudChangesPending;
        /// <summary>
        /// Document held for the game to apply; set when a remote document is offered for
        /// acceptance and cleared by ApplyDownloadedData.
        /// </summary>
        CloudDocument m_DownloadedDocument;
        /// <summary>
        /// Realtime seconds at which Update may next save and synchronise; 0 makes the next Update
        /// do both at once.
        /// </summary>
        float m_NextSyncTime;

        /// <summary>
        /// Update only synchronises in NoneRequired or RequiresDataUpload, so any other state
        /// pauses synchronisation until the game or a hook moves it back.
        /// </summary>
        public eCloudActionRequired CloudActionRequired { get; private set; }

        /// <summary>
        /// Saved under kKey_DataVersion; changing it calls OnLoadedNewLocalDataStructureVersion
        /// once, on the next Initialise.
        /// </summary>
        protected virtual int LocalDataStructureVersion {
            get {
                return 1;
            }
        }

        /// <summary>
        /// Version stamped on local documents; a remote document above it asks for a client
        /// upgrade, and one below it goes to Cloud_OnDataRequiresUpgrade.
        /// </summary>
        public virtual int CloudDataStructureVersion {
            get {
                return 1;
            }
        }

        /// <summary>
        /// Seconds of real time between the synchronisation attempts made in Update.
        /// </summary>
        public virtual float CloudSyncPeriod {
            get {
                return 60f;
            }
        }

#region init
        /// <summary>
        /// A null cloud document manager uses the document of this device.
        /// </summary>
        protected void Initialise(ILogHandler pLogHandler, IPlayerPrefsAdaptor pPrefs, CloudDocumentManager pCloudDocumentManager)
        {
            m_LogHandler = pLogHandler;
            m_Prefs = pPrefs;
            // Runs before the hooks because they may write cloud settings, and loading afterwards
            // would clear the keys they add.
            LoadCloudState();

            // On a fresh install the stored version reads as 0, so with version 1 both
            // OnLoadedFreshInstall and OnLoadedNewLocalDataStructureVersion(0) run.
            bool lFreshInstall = !m_Prefs.HasKey(kKey_DataVersion);
            int lPreviousVersion = m_Prefs.GetInt(kKey_DataVersion, 0);
            if (lFreshInstall)
            {
                Log("[UserBase] Fresh install");
                OnLoadedFreshInstall();
            }
            if (lPreviousVersion != LocalDataStructureVersion)
            {
                Log("[UserBase] Local data structure version " + lPreviousVersion + " -> " + LocalDataStructureVersion);
                OnLoadedNewLocalDataStructureVersion(lPreviousVersion);
                // Saved only after the hook returns, so if the hook throws, the old version stays
                // and the hook runs again on the next launch.
                m_Prefs.SetInt(kKey_DataVersion, LocalDataStructureVersion);
            }

            // Made after the upgrade, which may still reset local data.
            m_CloudDocumentManager = pCloudDocumentManager ?? new CloudDocumentManager(SystemInfo.deviceUniqueIdentifier);
            // Zero makes the first Update after initialising save and synchronise straight away.
            m_NextSyncTime = 0f;
        }

        void LoadCloudState()
        {
            m_CloudKeys.Clear();
            // A missing key list reads as "{}", an empty object; anything that isn't a JSON object
            // gives null and leaves no cloud keys.
            Dictionary<string, object> lKeys = MiniJSON.Json.Deserialize(m_Prefs.GetString(kKey_CloudKeys, "{}")) as Dictionary<string, object>;
            if (lKeys != null)
            {
                foreach (KeyValuePair<string, object> lPair in lKeys)
                {
                    Type lType;
                    // Entries with a null or unknown type name are skipped, not guessed.
                    if (lPair.Value != null && s_TypeNames.TryGetValue(lPair.Value.ToString(), out lType))
                    {
                        m_CloudKeys[lPair.Key] = lType;
                    }
                }
            }
            m_SyncedTimestamp = m_Prefs.GetLong(kKey_SyncedTimestamp, 0);
            m_CloudChangesPending = m_Prefs.GetBool(kKey_ChangesPending, false);
            // Only the pending flag survives a restart; accept, conflict and update states start
            // again as NoneRequired, and the next synchronisation finds them again.
            CloudActionRequired = m_CloudChangesPending ? eCloudActionRequired.RequiresDataUpload : eCloudActionRequired.NoneRequired;
        }

        void SaveCloudKeys()
        {
            Dictionary<string, object> lKeys = new Dictionary<string, object>();
            foreach (KeyValuePair<string, Type> lPair in m_CloudKeys)
            {
                lKeys[lPair.Key] = TypeName(lPair.Value);
            }
            m_Prefs.SetString(kKey_CloudKeys, MiniJSON.Json.Serialize(lKeys));
        }

        /// <summary>
        /// Reverse lookup in s_TypeNames; an unlisted type is saved as "string", so LoadCloudState
        /// brings it back as string.
        /// </summary>
        static string TypeName(Type pType)
        {
            foreach (KeyValuePair<string, Type> lPair in s_TypeNames)
            {
                if (lPair.Value == pType)
                {
                    return lPair.Key;
                }
            }
            return "string";
        }
#endregion

#region overridables
        protected virtual void OnLoadedFreshInstall()
        {
        }

        protected virtual void OnLoadedNewLocalDataStructureVersion(int lPreviousVersion)
        {
        }

        protected virtual bool IsSavingEnabled()
        {
            return true;
        }

        /// <summary>
        /// By default the notice counts as shown at once, which returns the state to NoneRequired,
        /// so the version check repeats every period.
        /// </summary>
        protected virtual void Cloud_OnClientUpgradeRequired()
        {
            Cloud_OnRequireUpdateNotified();
        }

        /// <summary>
        /// An override must call lAcceptDocument with lLocal to upload it, or with another document
        /// to offer that for acceptance; otherwise the state stays at conflict resolution and
        /// Update stops synchronising.
        /// </summary>
        protected virtual void Cloud_OnConflictOccurred(CloudDocument lLocal, CloudDocument lRemote, Action<CloudDocument> lAcceptDocument)
        {
        }

        protected virtual void Cloud_OnDataDownloaded()
        {
        }

        /// <summary>
        /// If storeUpgradedDocument is called during this hook, the steps that follow in
        /// Synchronise use the upgraded content and CloudDataStructureVersion.
        /// </summary>
        protected virtual void Cloud_OnDataRequiresUpgrade(int savedVersion, Dictionary<string, object> content, Action<Dictionary<string, object>> storeUpgradedDocument)
        {
        }

        /// <summary>
        /// Receives the message of any exception thrown during Synchronise; CloudActionRequired is
        /// left as it was.
        /// </summary>
        protected virtual void Cloud_OnSynchronisationError(FuzzNetError error)
        {
        }

        /// <summary>
        /// The player has been told that a newer client is needed; synchronisation tries again
        /// after the next period.
        /// </summary>
        protected void Cloud_OnRequireUpdateNotified()
        {
            // Only UpdateRequired is cleared, so a notice that arrives after another state was set
            // changes nothing.
            if (CloudActionRequired == eCloudActionRequired.UpdateRequired)
            {
                CloudActionRequired = eCloudActionRequired.NoneRequired;
            }
        }

        protected void Log(string pMessage)
        {
            if (m_LogHandler != null)
            {
                // The message is passed as an argument to "{0}", so braces inside it are not read
                // as format items.
                m_LogHandler.LogFormat(LogType.Log, this, "{0}", pMessage);
            }
            else
            {
                Debug.Log(pMessage);
            }
        }
#endregion

#region local settings
        public bool HasKey(string pKey)
        {
            return m_Prefs.HasKey(pKey);
        }

        public void DeleteKey(string pKey)
        {
            m_Prefs.DeleteKey(pKey);
            // Removing a cloud key marks a change, so the next upload leaves the key out of the
            // stored document.
            if (m_CloudKeys.Remove(pKey))
            {
                SaveCloudKeys();
                OnCloudDataChanged();
            }
        }

        public bool GetSetting(string pKey, out int pValue)
        {
            // Each getter gives the default (0, false or empty) for a missing key; the bool result
            // tells a missing key apart from a stored default.
            pValue = m_Prefs.GetInt(pKey, 0);
            return m_Prefs.HasKey(pKey);
        }

        public bool GetSetting(string pKey, out long pValue)
        {
            pValue = m_Prefs.GetLong(pKey, 0);
            return m_Prefs.HasKey(pKey);
        }

        public bool GetSetting(string pKey, out bool pValue)
        {
            pValue = m_Prefs.GetBool(pKey, false);
            return m_Prefs.HasKey(pKey);
        }

        public bool GetSetting(string pKey, out float pValue)
        {
            pValue = m_Prefs.GetFloat(pKey, 0f);
            return m_Prefs.HasKey(pKey);
        }

        public bool GetSetting(string pKey, out double pValue)
        {
            pValue = m_Prefs.GetDouble(pKey, 0.0);
            return m_Prefs.HasKey(pKey);
        }

        public bool GetSetting(string pKey, out string pValue)
        {
            pValue = m_Prefs.GetString(pKey, string.Empty);
            return m_Prefs.HasKey(pKey);
        }

        /// <summary>
        /// These local writers don't mark a change, even for a key that is already a cloud key;
        /// such a value is only sent with an upload that some other change triggers.
        /// </summary>
        public void SetSetting(string pKey, int pValue)
        {
            m_Prefs.SetInt(pKey, pValue);
        }

        public void SetSetting(string pKey, long pValue)
        {
            m_Prefs.SetLong(pKey, pValue);
        }

        public void SetSetting(string pKey, bool pValue)
        {
            m_Prefs.SetBool(pKey, pValue);
        }

        public void SetSetting(string pKey, float pValue)
        {
            m_Prefs.SetFloat(pKey, pValue);
        }

        public void SetSetting(string pKey, string pValue)
        {
            m_Prefs.SetString(pKey, pValue);
        }

        /// <summary>
        /// Returns the new value; a missing key counts from 0.
        /// </summary>
        public int IncrementSetting(string pKey, int pAmount = 1)
        {
            int lValue;
            GetSetting(pKey, out lValue);
            lValue += pAmount;
            SetSetting(pKey, lValue);
            return lValue;
        }

        /// <summary>
        /// Writes the prefs out unless saving is disabled at the moment; pForce saves regardless.
        /// </summary>
        public bool TrySaveChanges(bool pForce)
        {
            if (!pForce && !IsSavingEnabled())
            {
                return false;
            }
            m_Prefs.Save();
            return true;
        }

        object ReadValue(string pKey, Type pType)
        {
            // Reads with the adaptor's own defaults; a type outside int, long, bool, float and
            // double is read as a string.
            if (pType == typeof(int)) return m_Prefs.GetInt(pKey);
            if (pType == typeof(long)) return m_Prefs.GetLong(pKey);
            if (pType == typeof(bool)) return m_Prefs.GetBool(pKey);
            if (pType == typeof(float)) return m_Prefs.GetFloat(pKey);
            if (pType == typeof(double)) return m_Prefs.GetDouble(pKey);
            return m_Prefs.GetString(pKey);
        }

        void WriteValue(string pKey, object pValue)
        {
            // Dispatches on the runtime type; anything else, such as a decimal, is stored as its
            // invariant-culture text, and null becomes an empty string.
            if (pValue is int) m_Prefs.SetInt(pKey, (int)pValue);
            else if (pValue is long) m_Prefs.SetLong(pKey, (long)pValue);
            else if (pValue is bool) m_Prefs.SetBool(pKey, (bool)pValue);
            else if (pValue is float) m_Prefs.SetFloat(pKey, (float)pValue);
            else if (pValue is double) m_Prefs.SetDouble(pKey, (double)pValue);
            else m_Prefs.SetString(pKey, Convert.ToString(pValue, CultureInfo.InvariantCulture));
        }
#endregion

#region cloud settings
        /// <summary>
        /// Each typed overload writes locally, then records the key's type and marks the change for
        /// upload.
        /// </summary>
        public void SetSettingCloud(string pKey, int pValue)
        {
            SetSetting(pKey, pValue);
            MarkCloudKey(pKey, typeof(int));
        }

        public void SetSettingCloud(string pKey, long pValue)
        {
            SetSetting(pKey, pValue);
            MarkCloudKey(pKey, typeof(long));
        }

        public void SetSettingCloud(string pKey, bool pValue)
        {
            SetSetting(pKey, pValue);
            MarkCloudKey(pKey, typeof(bool));
        }

        public void SetSettingCloud(string pKey, float pValue)
        {
            SetSetting(pKey, pValue);
            MarkCloudKey(pKey, typeof(float));
        }

        public void SetSettingCloud(string pKey, string pValue)
        {
            SetSetting(pKey, pValue);
            MarkCloudKey(pKey, typeof(string));
        }

        /// <summary>
        /// A value whose type is outside s_TypeNames is both stored and typed as string, e.g. 2.5m
        /// becomes "2.5".
        /// </summary>
        public void SetSettingCloud(string pKey, object pValue)
        {
            WriteValue(pKey, pValue);
            MarkCloudKey(pKey, pValue != null && s_TypeNames.ContainsValue(pValue.GetType()) ? pValue.GetType() : typeof(string));
        }

        public int IncrementSettingCloud(string pKey, int pAmount)
        {
            int lValue;
            GetSetting(pKey, out lValue);
            lValue += pAmount;
            SetSettingCloud(pKey, lValue);
            return lValue;
        }

        /// <summary>
        /// Returns the balance after taking pAmount off; when that is below zero the stored value
        /// is left as it is.
        /// </summary>
        public int DecrementSettingCloud(string pKey, int pAmount)
        {
            int lValue;
            GetSetting(pKey, out lValue);
            lValue -= pAmount;
            // Example: a balance of 3 and an amount of 5 give -2, which is returned while 3 stays
            // stored and no change is marked.
            if (lValue >= 0)
            {
                SetSettingCloud(pKey, lValue);
            }
            return lValue;
        }

        public bool IsKeyInCloudDocument(string pKey)
        {
            return m_CloudKeys.ContainsKey(pKey);
        }

        /// <summary>
        /// A downloaded value for this key is accepted only as (or converted to) this type.
        /// </summary>
        public void AddCloudKeyValidation(CloudPref pPref)
        {
            // A later call for the same key replaces the type registered before.
            m_CloudKeyValidation[pPref.m_Key] = pPref.m_DataType;
        }

        /// <summary>
        /// Puts each of these keys that has a local value into the cloud document.
        /// </summary>
        public void ForceSettingCloud(List<CloudPref> pPrefs)
        {
            for (int i = 0; i < pPrefs.Count; i++)
            {
                // Validation is registered for every pref, even one with no local value, so
                // downloaded values for those keys are still typed.
                AddCloudKeyValidation(pPrefs[i]);
                if (HasKey(pPrefs[i].m_Key))
                {
                    // Reading with the declared type makes SetSettingCloud(object) record that
                    // type, e.g. an int pref stays typed int in the key list.
                    SetSettingCloud(pPrefs[i].m_Key, ReadValue(pPrefs[i].m_Key, pPrefs[i].m_DataType));
                }
            }
        }

        void MarkCloudKey(string pKey, Type pType)
        {
            Type lPrevious;
            // The key list is rewritten only for a new key or a changed type, but every call marks
            // a change, even when the value is the same.
            if (!m_CloudKeys.TryGetValue(pKey, out lPrevious) || lPrevious != pType)
            {
                m_CloudKeys[pKey] = pType;
                SaveCloudKeys();
            }
            OnCloudDataChanged();
        }

        void OnCloudDataChanged()
        {
            m_CloudChangesPending = true;
            m_Prefs.SetBool(kKey_ChangesPending, true);
            // Local change time in FuzzNetTime epoch units; BuildLocalDocument uses it as the
            // local document's timestamp.
            m_Prefs.SetLong(kKey_LocalTimestamp, FuzzNetTime.DateTimeToEpoch(FuzzNetTime.UtcNow, false));
            // Only NoneRequired is raised to an upload; an accept, conflict or update state is
            // kept so the game still handles it.
            if (CloudActionRequired == eCloudActionRequired.NoneRequired)
            {
                CloudActionRequired = eCloudActionRequired.RequiresDataUpload;
            }
        }
#endregion

#region synchronisation
        void Update()
        {
            // Nothing happens before Initialise or before the period has passed.
            if (m_Prefs == null || Time.realtimeSinceStartup < m_NextSyncTime)
            {
                return;
            }
            // While saving is disabled (mid-run) this is retried every frame.
            if (!TrySaveChanges(false))
            {
                return;
            }
            // Scheduled before synchronising, so a failed Synchronise still waits a full period
            // before it retries.
            m_NextSyncTime = Time.realtimeSinceStartup + CloudSyncPeriod;

            if (CloudActionRequired == eCloudActionRequired.NoneRequired || CloudActionRequired == eCloudActionRequired.RequiresDataUpload)
            {
                Synchronise();
            }
        }

        void OnApplicationPause(bool pPaused)
        {
            if (m_Prefs == null)
            {
                return;
            }
            if (pPaused)
            {
                TrySaveChanges(true);
            }
            else
            {
                // Resuming clears the wait, so the next Update saves and synchronises at once.
                m_NextSyncTime = 0f;
            }
        }

        void OnApplicationQuit()
        {
            if (m_Prefs != null)
            {
                TrySaveChanges(true);
            }
        }

        void Synchronise()
        {
            try
            {
                // Download and Upload are used synchronously from Update; any exception they throw
                // lands in the catch below.
                CloudDocument lRemote = m_CloudDocumentManager.Download();
                if (lRemote == null)
                {
                    // No stored document exists yet, so the local one is uploaded, even if it is
                    // empty.
                    UploadLocal();
                    return;
                }
                if (lRemote.Version > CloudDataStructureVersion)
                {
                    Log("[UserBase] Cloud document version " + lRemote.Version + " needs a newer client");
                    CloudActionRequired = eCloudActionRequired.UpdateRequired;
                    Cloud_OnClientUpgradeRequired();
                    return;
                }
                if (lRemote.Version < CloudDataStructureVersion)
                {
                    Cloud_OnDataRequiresUpgrade(lRemote.Version, lRemote.Content, (lUpgraded) => {
                        lRemote.Content = lUpgraded;
                        lRemote.Version = CloudDataStructureVersion;
                    });
                }

                // The same timestamp as at the last sync means only local changes can exist, so
                // they are uploaded without comparing content.
                if (lRemote.Timestamp == m_SyncedTimestamp)
                {
                    if (m_CloudChangesPending)
                    {
                        UploadLocal();
                    }
                    return;
                }

                // The stored document changed since this device last matched it.
                lRemote.Content = ValidateContent(lRemote.Content);
                CloudDocument lLocal = BuildLocalDocument();
                // Content alone decides here; the timestamps and versions of the two documents are
                // not compared.
                if (ContentEquals(lLocal.Content, lRemote.Content))
                {
                    // With equal content the remote timestamp is adopted, even if local changes
                    // were pending, since nothing differs.
                    MarkSynced(lRemote.Timestamp);
                }
                else if (!m_CloudChangesPending && m_SyncedTimestamp != 0)
                {
                    // There have been no local edits since an earlier sync, so the remote document
                    // is only held for the game to accept; nothing is written yet.
                    m_DownloadedDocument = lRemote;
                    CloudActionRequired = eCloudActionRequired.RequiresDataAccept;
                }
                else
                {
                    Log("[UserBase] Cloud document conflicts with local data");
                    // Reached with pending local edits, or on the first sync (timestamp 0)
                    // whenever the stored content differs, e.g. a new install finding another
                    // device's document.
                    CloudActionRequired = eCloudActionRequired.RequiresDataConflictResolution;
                    Cloud_OnConflictOccurred(lLocal, lRemote, (lAccepted) => AcceptDocument(lAccepted, lLocal));
                }
            }
            catch (Exception e)
            {
                Log("[UserBase] Cloud synchronisation failed: " + e.Message);
                Cloud_OnSynchronisationError(new FuzzNetError(e.Message));
            }
        }

        void AcceptDocument(CloudDocument pAccepted, CloudDocument pLocal)
        {
            // This is reference equality: only the very lLocal instance keeps local data, and a
            // copy with equal content is handled as a remote document to accept.
            if (pAccepted == pLocal)
            {
                UploadLocal();
            }
            else
            {
                m_DownloadedDocument = pAccepted;
                CloudActionRequired = eCloudActionRequired.RequiresDataAccept;
            }
        }

        void UploadLocal()
        {
            // The timestamp comes from the document the manager returns, so the next Synchronise
            // finds the store unchanged and does nothing.
            CloudDocument lStored = m_CloudDocumentManager.Upload(BuildLocalDocument());
            Log("[UserBase] Uploaded cloud document with " + lStored.Content.Count + " keys");
            MarkSynced(lStored.Timestamp);
        }

        void MarkSynced(long pTimestamp)
        {
            // These changes reach the prefs here but only get written out by the next
            // TrySaveChanges.
            m_SyncedTimestamp = pTimestamp;
            m_CloudChangesPending = false;
            m_Prefs.SetLong(kKey_SyncedTimestamp, pTimestamp);
            m_Prefs.SetBool(kKey_ChangesPending, false);
            CloudActionRequired = eCloudActionRequired.NoneRequired;
        }

        CloudDocument BuildLocalDocument()
        {
            Dictionary<string, object> lContent = new Dictionary<string, object>();
            foreach (KeyValuePair<string, Type> lPair in m_CloudKeys)
            {
                // A listed key whose pref has since been deleted is left out, not sent with a
                // default value.
                if (m_Prefs.HasKey(lPair.Key))
                {
                    lContent[lPair.Key] = ReadValue(lPair.Key, lPair.Value);
                }
            }
            // The timestamp is the time of the last local change, or 0 if no cloud write has
            // happened on this device.
            return new CloudDocument(lContent, m_Prefs.GetLong(kKey_LocalTimestamp, 0), CloudDataStructureVersion);
        }

        /// <summary>
        /// Gives each downloaded value the type its key is validated as, else the type of the local
        /// value, else the plainest type that holds it; values that do not convert are dropped.
        /// </summary>
        Dictionary<string, object> ValidateContent(Dictionary<string, object> pContent)
        {
            Dictionary<string, object> lResult = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> lPair in pContent)
            {
                if (lPair.Value == null)
                {
                    continue;
                }
                Type lType;
                // Type precedence: registered validation first, then the local key's type, then
                // PlainType.
                if (!m_CloudKeyValidation.TryGetValue(lPair.Key, out lType) && !m_CloudKeys.TryGetValue(lPair.Key, out lType))
                {
                    lType = PlainType(lPair.Value);
                }
                try
                {
                    // Example: "12" for an int key becomes 12; a long 3000000000 for an int key
                    // overflows, throws and is dropped.
                    lResult[lPair.Key] = Convert.ChangeType(lPair.Value, lType, CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    Log("[UserBase] Dropped cloud value of " + lPair.Key + ": not a " + TypeName(lType));
                }
            }
            return lResult;
        }

        static Type PlainType(object pValue)
        {
            if (pValue is long)
            {
                long lValue = (long)pValue;
                // MiniJSON gives integers as long; one in int range is typed int, e.g. 5 becomes
                // int while 3000000000 stays long.
                return lValue >= int.MinValue && lValue <= int.MaxValue ? typeof(int) : typeof(long);
            }
            // Fractional JSON numbers are typed float; double is used only for a key that is typed
            // so.
            if (pValue is double || pValue is float) return typeof(float);
            if (pValue is bool || pValue is int) return pValue.GetType();
            return typeof(string);
        }

        static bool ContentEquals(Dictionary<string, object> pA, Dictionary<string, object> pB)
        {
            if (pA.Count != pB.Count)
            {
                return false;
            }
            foreach (KeyValuePair<string, object> lPair in pA)
            {
                object lOther;
                // Values are compared with object.Equals, so their types must already match: a
                // boxed long 5 differs from a boxed int 5.
                if (!pB.TryGetValue(lPair.Key, out lOther) || !object.Equals(lPair.Value, lOther))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the downloaded document before the player is told it will be applied.
        /// </summary>
        public void ProcessDownloadedData()
        {
            // With no document held, the state just resets to NoneRequired.
            if (m_DownloadedDocument == null)
            {
                CloudActionRequired = eCloudActionRequired.NoneRequired;
                return;
            }
            m_DownloadedDocument.Content = ValidateContent(m_DownloadedDocument.Content);
            // The document stays held until ApplyDownloadedData writes it.
            CloudActionRequired = eCloudActionRequired.RequiresSyncStatusMessaging;
        }

        /// <summary>
        /// Replaces the local cloud settings with the downloaded document.
        /// </summary>
        public void ApplyDownloadedData()
        {
            if (m_DownloadedDocument == null)
            {
                return;
            }
            CloudDocument lDocument = m_DownloadedDocument;
            // Cleared before writing, so a second call does nothing even if this one throws part
            // way through.
            m_DownloadedDocument = null;
            // Validated again because a document passed to AcceptDocument by a hook never went
            // through ValidateContent.
            Dictionary<string, object> lContent = ValidateContent(lDocument.Content);

            foreach (string lKey in m_CloudKeys.Keys)
            {
                // Local cloud keys missing from the download are deleted, so the local cloud data
                // matches the document.
                if (!lContent.ContainsKey(lKey))
                {
                    m_Prefs.DeleteKey(lKey);
                }
            }
            m_CloudKeys.Clear();
            foreach (KeyValuePair<string, object> lPair in lContent)
            {
                WriteValue(lPair.Key, lPair.Value);
                // Key types come from the validated values, so the list matches what WriteValue
                // stored.
                m_CloudKeys[lPair.Key] = lPair.Value.GetType();
            }
            SaveCloudKeys();
            // The local and synced timestamps both take the document's value, so the next
            // Synchronise sees no difference.
            m_Prefs.SetLong(kKey_LocalTimestamp, lDocument.Timestamp);
            MarkSynced(lDocument.Timestamp);
            // Forced, so the applied data is written out even while saving is disabled.
            TrySaveChanges(true);

            Log("[UserBase] Applied downloaded cloud document with " + lContent.Count + " keys");
            Cloud_OnDataDownloaded();
        }
#endregion
    }
}
