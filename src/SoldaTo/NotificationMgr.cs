/*
 * Generic singleton base that schedules local notifications through a platform object, keeps a
 * record of them across runs and registers for remote notifications. Start builds the Google
 * platform, loads the list saved in PlayerPrefs, then clears it, which cancels anything scheduled
 * by an earlier run. Pausing calls the subclass's CreateLocalNotifications, but only after
 * RegisterForNotifications has run. That method calls CreateNotification for each entry, which
 * hands it to the platform and appends it to pendingNotifications, and the list is then saved as
 * JSON. Resuming cancels the recorded notifications, resets the id counter to 0 and saves the
 * emptied list.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace SoldaTo
{
    /// <summary>
    /// Base Notification manager for local and remote push notifications (cross-platform)
    /// </summary>
    public abstract class NotificationMgr<T> : SingletonMonoBehaviour<T> where T : SingletonMonoBehaviour<T>
    {
        /// <summary>
        /// Passed to the NotificationsGoogle constructor in Start.
        /// </summary>
        [Header( "~ Push Notifications ~" )]
        [SerializeField]
        private string[] m_GoogleCloudMessagingProjectIds;

        #region Internal

        /// <summary>
        /// Notifications handed to the platform since the last clear, persisted so a later run can
        /// cancel them.
        /// </summary>
        [Header( "Internal" )]
        [SerializeField]
        private Notifications pendingNotifications;

        /// <summary>
        /// PlayerPrefs key holding the JSON form of pendingNotifications.
        /// </summary>
        private readonly string kPlayerPrefsKey_Notifications = "com.brivaro.localnotifications.notifications";

        /// <summary>
        /// Reset to 0 on every clear, so each scheduling round numbers its notifications from 0.
        /// </summary>
        private int nextNotificationId;

        INotificationPlatform m_NotificationPlatform;

        [SerializeField]
        bool m_IsRegistered;

        /// <summary>
        /// Constant false, passed as the second argument to most MoonBug log calls in this class.
        /// </summary>
        bool logToConsole
        {
            get
            {
                return false;
            }
        }

        #endregion

        public bool IsRegistered
        {
            get
            {
                return m_IsRegistered;
            }
            private set
            {
                m_IsRegistered = value;
            }
        }


        protected virtual void Start()
        {
            // Registration doesn't carry over between runs; RegisterForNotifications must be
            // called again before a pause will create anything.
            IsRegistered = false;

            //Create Platform
            m_NotificationPlatform = new NotificationsGoogle( m_GoogleCloudMessagingProjectIds );
            if( m_NotificationPlatform != null )
                MoonBug.Log( "[NotificationMgr] Started with platform: " + m_NotificationPlatform.Name, logToConsole );
            else
                MoonBug.LogWarning( "[NotificationMgr] Platform doesn't support notifications", true );

            //Load old notifications
            LoadNotifications();

            //Clear any notifications (Used since last app run)
            ClearLocalNotifications();
        }

        /// <summary>
        /// Platform registration is attempted only when not yet registered, but the locale message
        /// is sent on every call.
        /// </summary>
        public void RegisterForNotifications( EvneDor.AuthenticatedFuzzNetter pFuzzNetter, string pLocalisation2CharCode )
        {
            if( !IsRegistered && m_NotificationPlatform != null )
                m_NotificationPlatform.RegisterForNotifications( pFuzzNetter );

            //Register local, use to translate the local notifications
            EvneDor.Localisation.Core.RegisterUserLocale lRegisterMessage = new EvneDor.Localisation.Core.RegisterUserLocale();
            lRegisterMessage.LanguageCode = pLocalisation2CharCode;
            // Offset of local time from UTC in milliseconds; at UTC+1 this is 3600000.
            lRegisterMessage.TimeZoneOffset = (long)( System.DateTime.Now - System.DateTime.UtcNow ).TotalMilliseconds; //In Milliseconds
            pFuzzNetter.Send( lRegisterMessage );


            // Set even when there is no platform, which still lets local creation proceed.
            IsRegistered = true;

            MoonBug.Log( "[NotificationMgr] Registered for Notifications", logToConsole );
        }

        public void UnregisterForNotifications()
        {
            // Only a registered manager asks the platform to unregister; the flag is cleared
            // either way.
            if( IsRegistered && m_NotificationPlatform != null )
                m_NotificationPlatform.UnregisterForNotifications();

            IsRegistered = false;

            MoonBug.Log( "[NotificationMgr] Unregistered for Notifications", logToConsole );
        }




        /// <summary>
        /// Creates notifications only when none are pending, so a set already made at pause isn't
        /// stacked with a second one.
        /// </summary>
        protected void OnApplicationQuit()
        {
            if( !HasCreatedNotitifications() )
                CreateLocalNotificationsInternal(); // an OnPause event doesnt occur, so make sure to create the notifications again (occurs when switching to notifications screen, and back. But stays within the game)
        }

        /// <summary>
        /// Pausing schedules and resuming cancels, so notifications exist only while the game is in
        /// the background.
        /// </summary>
        protected void ApplicationPause( bool isPaused )
        {
            if( isPaused )
                CreateLocalNotificationsInternal();
            else
                ClearLocalNotifications();
        }

        private bool HasCreatedNotitifications()
        {
            return pendingNotifications != null && pendingNotifications.notifications.Count > 0;
        }




        /// <summary>
        /// Sequential ids that restart at 0 after every ClearLocalNotifications.
        /// </summary>
        protected int CreateUniqueNotificationId()
        {
            return nextNotificationId++;
        }

        private void ClearLocalNotifications()
        {
            MoonBug.Log( "[NotificationMgr] Clearing all notifications", logToConsole );

            // The recorded list is given to the platform to cancel before it is emptied, and the
            // save below persists the empty list.
            if( pendingNotifications != null )
            {
                if( m_NotificationPlatform != null )
                    m_NotificationPlatform.ClearLocalNotifications( pendingNotifications.notifications );
                pendingNotifications.notifications.Clear();
            }

            nextNotificationId = 0;

            SaveNotifications();
        }

        [ContextMenu( "Create notifications" )]
        void Test()
        {
            // Clearing first keeps repeated menu use from stacking duplicate notifications.
            ClearLocalNotifications(); //Force clear
            CreateLocalNotificationsInternal();
        }


        private void CreateLocalNotificationsInternal()
        {
            //If we don't have a valid Id, skip notification creation
            if( !IsRegistered )
            {
                // Unregistered managers create nothing and save nothing.
                MoonBug.Log( "[NotificationMgr] Skipping creation of Local Notifications as we aren't registered for notifications", false );
                return;
            }

            //Create notifications
            CreateLocalNotifications();

            //Save and send notifications
            SaveNotifications();
        }


        /// <summary>
        /// Builds a time of day now and a target of dayOffset days plus hour:minute; at 21:30, day
        /// 0 at 20:00 is negative and returns -1, while day 1 at 20:00 is 22h30m ahead, i.e. 1350
        /// minutes.
        /// </summary>
        protected int CreateNotification( string message, int dayOffset, int timeHours, int timeMinutes, int notificationId = -1 )
        {
            //Target Time
            TimeSpan currentTime = new TimeSpan( 0, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second );
            TimeSpan targetTime = new TimeSpan( dayOffset, timeHours, timeMinutes, 0 );


            //Convert to time from now
            TimeSpan timeDiff = targetTime.Subtract( currentTime );
            if( timeDiff.TotalMilliseconds < 0 )
            {
                MoonBug.Log( "[NotificationMgr] Ignored message as it is in the past:" + dayOffset + "d " + timeHours + "h " + timeMinutes + "m Message:" + message, logToConsole );
                return -1; //Don't process notification in the past
            }


            //Create unique Notification Id
            if( notificationId == -1 )
                notificationId = CreateUniqueNotificationId();
            // Absolute fire time, used only for the log line.
            DateTime targetDateTime = DateTime.Now + timeDiff;
            MoonBug.Log( string.Format( "[NotificationMgr] Creating local notification ID:{0} for day:{1} hour:{2} minute:{3} will be shown at: {4:H:mm:ss zzz dd/MM/yy } with message: {5} ", notificationId, dayOffset, timeHours, timeMinutes, targetDateTime, message ), logToConsole );



            //Create notification
            string soundResName = m_NotificationPlatform != null ? m_NotificationPlatform.DefaultSoundResource : null;
            // Minutes are truncated and raised to at least 1, so a target 30 seconds away gets 1
            // minute; the app's product name is used as the title.
            NotificationData lNotification = new NotificationData( notificationId, Mathf.Max( 1, (int)timeDiff.TotalMinutes ), message, Application.productName, soundResName );

            if( m_NotificationPlatform != null )
                m_NotificationPlatform.CreateLocalNotification( lNotification );

            // Recorded even without a platform, so clearing and persistence still see it.
            pendingNotifications.notifications.Add( lNotification );
            return notificationId;
        }

        protected abstract void CreateLocalNotifications();



        [ContextMenu( "Load Notifications from PlayerPrefs" )]
        private void LoadNotifications()
        {
            //Load
            string jsonString = PlayerPrefs.GetString( kPlayerPrefsKey_Notifications, null );

            // A new object replaces the serialized one, and null or empty JSON leaves its list
            // empty.
            pendingNotifications = new Notifications();
            pendingNotifications.FromJSON( jsonString );

            MoonBug.Log( "[NotificationMgr] Loaded " + pendingNotifications.notifications.Count + " notifications", logToConsole );
        }

        private void SaveNotifications()
        {
            if( pendingNotifications != null )
            {
                //Save
                string jsonString = pendingNotifications.ToJSON();
                PlayerPrefs.SetString( kPlayerPrefsKey_Notifications, jsonString );

                MoonBug.Log( "[NotificationMgr] Saved " + pendingNotifications.notifications.Count + " notifications", logToConsole );
            }
        }

        //Data for storing notifications 
        [Serializable]
        private class Notifications
        {
            /// <summary>
            /// Each entry is serialized on its own by NotificationData.ToJSON and stored as a
            /// string inside a JSON array; FromJSON reverses this per element.
            /// </summary>
            public List<NotificationData> notifications = new List<NotificationData>();
            public string ToJSON()
            {
                //Convert list to basic list - json data
                List<string> toSerialize = new List<string>();
                foreach( NotificationData data in notifications )
                    toSerialize.Add( data.ToJSON() );
                return Json.Serialize( toSerialize );
            }

            public void FromJSON( string json )
            {
                notifications = new List<NotificationData>();
                if( !string.IsNullOrEmpty( json ) )
                {
                    //Convert Json to basic list
                    var loadedData = (IList<object>)Json.Deserialize( json );
                    //Convert basic list to objects
                    for( int i = 0; i < loadedData.Count; i++ )
                    {
                        NotificationData data = new NotificationData();
                        data.FromJSON( loadedData[i].ToString() );
                        notifications.Add( data );
                    }
                }
            }
        }
    }
}
