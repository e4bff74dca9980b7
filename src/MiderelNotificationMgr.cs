/*
 * Builds the game's local reminders for daily challenges and idle players, and schedules them
 * whenever the game is paused. Start runs the base setup, adds a debug toggle and subscribes the
 * base ApplicationPause to GameController's pause callback. When the base asks for notifications,
 * challenge entries and then idle entries go into one MiderelNotificationCollection. Event
 * handlers may then extend the collection, and each entry is scheduled through the base
 * CreateNotification with a fresh id. RandomTextSelector supplies localised messages in shuffled
 * order and uses every text once before any repeats.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MiderelNotificationMgr : SoldaTo.NotificationMgr<MiderelNotificationMgr>
{
    [System.Serializable]
    private class IdleNotificationData
    {
        [Tooltip( "Days after idle to repeat the idle notification" )]
        public int[] days;

        [UILocalisation]
        public string[] textIds;
    }

    [Tooltip( "When enabled, the app will create an extra local push notification on minimise that will fire in one minute for testing" )]
    public bool debugNotification;

    #region Accessors

    /// <summary>
    /// Handlers receive the shared collection plus the idle hour and minute, so they can add their
    /// own entries at the same time of day.
    /// </summary>
    public delegate void AddNotifications( MiderelNotificationCollection collection, int localTimeHour, int localTimeMinutes );

    public event AddNotifications OnIdleNotificationCreate;
    /// <summary>
    /// Raised after challenge and idle entries are collected but before scheduling, so entries a
    /// handler adds are scheduled in the same pass.
    /// </summary>
    public event System.Action<MiderelNotificationCollection> OnLocalNotificationsCreate;

    #endregion




    ///////
    /// Notification Priorites
    //////
    public const int kPriority_Hunt_EndingWeek = 1;
    /// <summary>
    /// Priority values for collection entries; the entries built in this class use -1 instead.
    /// </summary>
    public const int kPriority_Hunt_StartingWeek = 0;
    public const int kPriority_Sales_MidwayNotifications = 10;
    public const int kPriority_Sales_Start = 12;
    public const int kPriority_Sales_End = 11;

    public const int kPriority_CraftingComplete = 20;




    //////
    /// Idle Notification Settings
    /////
    [Header( "~ Idle Notification ~" )]
    [SerializeField]
    private IdleNotificationData[] idleNotificationData;

    /// <summary>
    /// Local clock time applied to every idle entry; with the defaults 8 and 55, each listed day
    /// offset fires at 08:55.
    /// </summary>
    [Tooltip( "In 24 hour format" )]
    [Header( "~ Idle Notification ~" )]
    public int idleHour = 8;
    public int idleMinute = 55;

    ////Daily Challenge notification settings
    [Header( "~ Daily Challenge Notification ~" )]
    [Tooltip( "Days after day 1 of being idel to repeat the daily challenge notification. NOTE it will always do it for day 0 and day 1" )]
    public int[] challengeDays = new int[] { 2, 3 };
    /// <summary>
    /// Shared by the day 0 entry and every challengeDays entry; challengeMinute defaults to 0, so
    /// the default time is 20:00.
    /// </summary>
    [Tooltip( "In 24 hour format" )]
    public int challengeHour = 20;
    public int challengeMinute;
    [UILocalisation]
    public string[] dailyChallengeTextIds;

    /// <summary>
    /// base.Start runs first, so the platform is set up and earlier notifications are cleared
    /// before the pause subscription starts creating new ones.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        //Add a debug option
        MoonBug.CustomToggleCallback lDebugToggleCallback = delegate ( bool newState )
        {
            debugNotification = newState;
        };
        // The callback writes debugNotification, so flipping the toggle affects the next
        // scheduling pass.
        MoonBug.AddToggle( -1, "Debug Local Notifications", debugNotification, lDebugToggleCallback );

        //Listen for pause
        SingletonMonoBehaviour<GameController>.Instance.PauseCallback += ApplicationPause;
    }

    protected override void CreateLocalNotifications()
    {
        Debug.Log( "[LocalNotifications] Adding notifications" );

        //Debug test --------------
        if( debugNotification )
        {
            int lId = CreateUniqueNotificationId();
            // The target has zero seconds, but the base measures from the current second; at
            // 10:30:50 the extra minute moves the target from 10:31 to 10:32, so the gap is over a
            // minute.
            CreateNotification( "1 MINUTE TEST NOTIFICATION!", 0, DateTime.Now.Hour, DateTime.Now.Minute + 1 + ( DateTime.Now.Second > 45 ? 1 : 0 ), CreateUniqueNotificationId() );
            CreateNotification( "2 MINUTE TEST NOTIFICATION!", 0, DateTime.Now.Hour, DateTime.Now.Minute + 2 + ( DateTime.Now.Second > 45 ? 1 : 0 ), CreateUniqueNotificationId() );
        }


        // Filled in a fixed order: challenge entries, then idle entries, then whatever event
        // handlers add.
        MiderelNotificationCollection lNotifications = new MiderelNotificationCollection();


        CreateChallengeMessages( lNotifications );

        CreateIdleMessages( lNotifications );



        //Notifications event
        if( OnLocalNotificationsCreate != null )
            OnLocalNotificationsCreate.Invoke( lNotifications );


        //Create all
        for( int i = 0; i < lNotifications.Count; i++ )
        {
            MiderelNotificationData lNotification = lNotifications[i];
            // Entries whose time has already passed today are dropped by CreateNotification, which
            // returns -1 for them.
            CreateNotification( lNotification.message, lNotification.dayOffset, lNotification.localHour, lNotification.localMinute, CreateUniqueNotificationId() );
        }

    }

    /// <summary>
    /// Calls the hook directly, which bypasses the base's registration check and the save that
    /// follows it.
    /// </summary>
    [ContextMenu( "Create Local Notifications" )]
    public void DebugCreateLocalNotifications()
    {
        CreateLocalNotifications();
    }


    /// <summary>
    /// A single selector serves day 0 and the extra days, so their messages don't repeat until
    /// every challenge text has been used.
    /// </summary>
    private void CreateChallengeMessages( MiderelNotificationCollection notificationCollection )
    {

        //Setup text selector
        RandomTextSelector lTextSelector = new RandomTextSelector( dailyChallengeTextIds );



        //challenge for day 0, but only if it hasn't ben completed today
        if( !SingletonMonoBehaviour<LetterPickupManager>.Instance.TodayComplete )
            notificationCollection.TryAdd( new MiderelNotificationData {
                dayOffset = 0,
                localHour = challengeHour,
                localMinute = challengeMinute,
                message = lTextSelector.GetNextTextLocalised(),
                priority = -1
            } );


        //Extra days
        for( int i = 0; i < challengeDays.Length; i++ )
        {
            // Day 0 is added above, so zero or negative entries are logged and skipped; this check
            // exists only for challenge days.
            if( challengeDays[i] <= 0 )
                Debug.LogError( "[LocalNotifications] The data in LocalNotificationMgr should not have day 0 included for Challenge days, as these are included by default." );
            else
            {
                notificationCollection.TryAdd( new MiderelNotificationData {
                    dayOffset = challengeDays[i],
                    localHour = challengeHour,
                    localMinute = challengeMinute,
                    message = lTextSelector.GetNextTextLocalised(),
                    priority = -1
                } );
            }
        }
    }

    /// <summary>
    /// Each idle data block gets its own selector, so its texts cycle independently of the other
    /// blocks; the event fires once, after all blocks.
    /// </summary>
    private void CreateIdleMessages( MiderelNotificationCollection notificationCollection )
    {
        for( int i = 0; i < idleNotificationData.Length; i++ )
        {
            IdleNotificationData lData = idleNotificationData[i];

            //Setup text selector
            RandomTextSelector lTextSelector = new RandomTextSelector( lData.textIds );

            for( int j = 0; j < lData.days.Length; j++ )
                notificationCollection.TryAdd( new MiderelNotificationData {
                    message = lTextSelector.GetNextTextLocalised(),
                    dayOffset = lData.days[j],
                    priority = -1,
                    localHour = idleHour,
                    localMinute = idleMinute
                } );
        }

        if( OnIdleNotificationCreate != null )
            OnIdleNotificationCreate.Invoke( notificationCollection, idleHour, idleMinute );

    }






    /// <summary>
    /// Utility class to assign random messages
    /// </summary>
    public class RandomTextSelector
    {
        /// <summary>
        /// Private copy of the ids plus a cursor to the next one to hand out.
        /// </summary>
        string[] textIds;
        int id;

        public RandomTextSelector( string[] pTextIds )
        {
            // Copying keeps the shuffle from reordering the caller's serialized array.
            textIds = new string[pTextIds.Length];
            Array.Copy( pTextIds, textIds, pTextIds.Length );

            Random_Shuffle.Shuffle( textIds );
            id = 0;
        }

        public string GetNextTextId()
        {
            // An empty list yields null, and GetNextTextLocalised passes that null through without
            // a lookup.
            if( textIds.Length == 0 )
                return null;

            //Loop
            if( id >= textIds.Length )
            {
                // After every id is used, the cursor resets and the list is reshuffled; with three
                // ids, the fourth call starts a new shuffled round.
                id = 0;
                Random_Shuffle.Shuffle( textIds );
            }

            return textIds[id++];
        }

        public string GetNextTextLocalised()
        {
            string lTextId = GetNextTextId();
            return lTextId == null ? lTextId : SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation( lTextId );
        }
    }


}
