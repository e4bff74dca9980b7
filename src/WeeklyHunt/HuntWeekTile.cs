/*
 * Builds a hunt's week table. SetupHuntTable makes one HuntWeekTile per week, and SetWeek shows
 * the sub-tile for that week's activity and fills its title, reward, progress and collect button.
 * Collecting goes through the hunt manager, which is given UpdateCollectButton to call back.
 * Update refreshes the countdown on any sub-tile that has one. RewardUIData holds the localisation
 * keys and sprite names used to show a reward.
 */
using UnityEngine;

namespace WeeklyHunt
{
    [System.Serializable]
    public class RewardUIData
    {
        [UILocalisation(null)]
        public string LocalisedNameSingular;
        [UILocalisation(null)]
        public string LocalisedNamePlural;

        public string SpriteNameSingle;
        public string SpriteNameMultiple;

        /// <summary>
        /// True only when both the single and the multiple sprite names resolve to an atlas.
        /// </summary>
        public bool ValidateSpritesExist()
        {
            if (SingletonMonoBehaviour<UI>.Instance.FindSpriteAtlas(SpriteNameSingle) == null)
                return false;

            if (SingletonMonoBehaviour<UI>.Instance.FindSpriteAtlas(SpriteNameMultiple) == null)
                return false;

            return true;
        }
    }


    public class HuntWeekTile : MonoBehaviour 
    {
        [SerializeField, Header("Week Tile Roots")]
        private HuntWeekSubTile m_RootPrevious;

        [SerializeField]
        private HuntWeekSubTile m_RootActive;

        [SerializeField]
        private HuntWeekSubTile m_RootPending;
    


        private HuntWeek m_TargetWeek;
        /// <summary>
        /// The sub-tile chosen by SetWeek; the other two roots are hidden, and all later updates
        /// write to this one.
        /// </summary>
        private HuntWeekSubTile m_ActiveTile;



        public void SetWeek(HuntWeek lTargetWeek, int lWeekNum)
        {
            m_TargetWeek = lTargetWeek;
            switch (lTargetWeek.Activity)
            {
                case HuntWeek.eActivity.Previous: m_ActiveTile = m_RootPrevious; break;
                case HuntWeek.eActivity.Current:  m_ActiveTile = m_RootActive; break;
                case HuntWeek.eActivity.Pending:  m_ActiveTile = m_RootPending; break;
            }

            m_RootPrevious.gameObject.SetActive(m_RootPrevious == m_ActiveTile);
            m_RootActive.gameObject.SetActive(m_RootActive == m_ActiveTile);
            m_RootPending.gameObject.SetActive(m_RootPending == m_ActiveTile);

            // Week numbers are zero-based here, so index 0 is titled as week 1.
            m_ActiveTile.m_Title.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Week_X), lWeekNum + 1);


            if (lTargetWeek.Activity == HuntWeek.eActivity.Previous || lTargetWeek.Activity == HuntWeek.eActivity.Current)
            {
                RewardUIData lRewardUIData = SingletonMonoBehaviour<WeeklyHuntMgr>.Instance.GetRewardUIData(m_TargetWeek.Reward);

                // An amount of exactly 1 uses the singular sprite and name; any other amount uses
                // the plural format, which also takes the amount.
                if (m_TargetWeek.Reward.Amount == 1)
                {
                    SingletonMonoBehaviour<UI>.Instance.SetSprite(m_ActiveTile.m_RewardSprite, lRewardUIData.SpriteNameSingle);
                    m_ActiveTile.m_RewardName.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hunt_RewardName_Singular), SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lRewardUIData.LocalisedNameSingular));
                }
                else
                {
                    SingletonMonoBehaviour<UI>.Instance.SetSprite(m_ActiveTile.m_RewardSprite, lRewardUIData.SpriteNameMultiple);
                    m_ActiveTile.m_RewardName.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hunt_RewardName_Plural), m_TargetWeek.Reward.Amount, SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(lRewardUIData.LocalisedNamePlural));

                }


                string lProgressLabel = string.Format("{0}/{1}", lTargetWeek.Progress, m_TargetWeek.Reward.TargetTokens);
                for (int i = 0; i < m_ActiveTile.m_ProgressLabels.Length; i++)
                {
                    m_ActiveTile.m_ProgressLabels[i].text = lProgressLabel;
                }

                // Clamped so that overshooting just fills the bar: 3 of 10 tokens shows "3/10" and
                // gives 0.3, while 12 of 10 gives 1.
                m_ActiveTile.m_ProgressBar.SetValue(Mathf.Clamp01((float)lTargetWeek.Progress / (float)m_TargetWeek.Reward.TargetTokens));

                if (lTargetWeek.Activity == HuntWeek.eActivity.Current)
                {
                    m_ActiveTile.m_TimeLeft.gameObject.SetActive(true);
                }
                else
                {
                    // Previous weeks show the incomplete marker only when their target was not
                    // reached.
                    m_ActiveTile.m_IncompleteSprite.gameObject.SetActive(lTargetWeek.Activity == HuntWeek.eActivity.Previous && !lTargetWeek.IsComplete);
                }

                UpdateCollectButton();

                EventDelegate lButtonDelegate = new EventDelegate(this, "OnCollectCallback");
                // Clearing first stops repeated SetWeek calls on the same tile from stacking click
                // handlers.
                m_ActiveTile.m_CollectButton.onClick.Clear();
                m_ActiveTile.m_CollectButton.onClick.Add(lButtonDelegate);
            }
            else
            {
                // Pending weeks show only their title and the token target.
                m_ActiveTile.m_PendingTarget.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Hunt_CollectXToken), lTargetWeek.Reward.TargetTokens);
            }    
        }

        private void UpdateCollectButton()
        {
            // The collect button replaces the progress bar only for a complete week whose reward
            // is uncollected; once the reward is collected, the complete sprite shows instead.
            bool lIsCollectButtonActive = m_TargetWeek.IsComplete && !m_TargetWeek.RewardCollected;

            m_ActiveTile.m_ProgressBar.gameObject.SetActive(!lIsCollectButtonActive);
            m_ActiveTile.m_CollectButton.gameObject.SetActive(lIsCollectButtonActive);
            m_ActiveTile.m_CompleteSprite.gameObject.SetActive(m_TargetWeek.IsComplete && m_TargetWeek.RewardCollected);
        }

        public void OnCollectCallback()
        {
            // The button refreshes once the prize page's collect marks the week rewarded.
            SingletonMonoBehaviour<WeeklyHuntMgr>.Instance.CollectReward(m_TargetWeek, UpdateCollectButton);
        }

        private void Update()
        {
            // Only sub-tiles with an assigned countdown are updated, and the countdown hides once
            // the end date has passed.
            if (m_ActiveTile.m_TimeLeft != null)
            {
                // Remaining time is measured against UTC to match EndDateUTC.
                System.TimeSpan lDuration = m_TargetWeek.EndDateUTC - System.DateTime.UtcNow;
                if (lDuration.TotalMilliseconds > 0)
                {
                    m_ActiveTile.m_TimeLeft.gameObject.SetActive(true);
                    m_ActiveTile.m_TimeLeft.UpdateTimeLeft(lDuration);
                }
                else
                {
                    m_ActiveTile.m_TimeLeft.gameObject.SetActive(false);
                }
            }
        }
       

        public static void SetupHuntTable(HuntWeekTile lTilePrefab, Hunt lHunt, UITable lTable)
        {
            // Existing tiles are destroyed first so that rebuilding does not duplicate weeks.
            Generic.DestroyChildren(lTable.transform);

            for (int i = 0; i < lHunt.NumWeeks; i++)
            {
                HuntWeekTile lWeekTile = Instantiate(lTilePrefab.gameObject).GetComponent<HuntWeekTile>();
                // Each tile is named after the prefab plus a one-based week number, so the first
                // week gets " 1" appended.
                lWeekTile.name = lTilePrefab.name + " " + (i + 1);

                lWeekTile.SetWeek(lHunt.GetWeek(i), i);
        
                Generic.ObjectAttach(lWeekTile.transform, lTable.transform);
            }

            // Lays out the table once all the tiles are attached.
            lTable.Reposition();
        }

    }

   

}
