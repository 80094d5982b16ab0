/*
 * Lists achievements as instances of a prefab under an anchor, filling each entry's title and
 * description from localized text and dimming those a given profile has not unlocked.
 * ShowAchievementsForProfile looks the profile up by name and passes it to the list builder, which
 * calls InstantiateAchievementById for every configured achievement. GetAllAchievements hands out
 * the configured list, creating an empty one if none is set.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShowAchievementsMenu : Menu
{
    [SerializeField]
    private GameObject achievementsAnchor;

    [SerializeField]
    private GameObject achievementPrefab;

    [SerializeField]
    private Color unachievedColor;

    [SerializeField]
    private List<Achievement> achievements;

    private PersistenceManager persistence;

    public List<Achievement> GetAllAchievements()
    {
        if (achievements == null)
        {
            achievements = new List<Achievement>();
        }

        return achievements;
    }

    public void ShowAchievementsForProfile(string profileName)
    {
        // An unknown name leaves profile null, and that null is passed on as is.
        persistence.Profiles.TryGetValue(profileName, out Profile profile);

        UpdateAchievementsList(profile);
    }

    public GameObject InstantiateAchievementById(int id, Transform instanceParent, Achievement achievement = null)
    {
        if (achievement == null)
        {
            achievement = achievements.Find(x => x.Id == id);
        }

        var newObj = Instantiate(achievementPrefab, instanceParent);
        // The prefab's first text component takes the title and the second the description.
        var outputs = newObj.GetComponentsInChildren<TextMeshProUGUI>();

        if (achievement.Type == AchievementType.CompletedCampaign)
        {
            outputs[0].text = LanguageHelper.GetText("achievements_Completed_Campaign_Title");
            outputs[1].text = LanguageHelper.GetText("achievements_Completed_Campaign_Description");
        }
        else
        {
            var titleKey = "achievements_Title";
            // A positive HighScore picks the score wording and anything else the time wording. The
            // value is shown through Mathf.Abs, so a HighScore of -42 gives the time key with
            // "42".
            var descriptionKey = achievement.HighScore > 0 ? "achievements_Description" : "achievements_Description_time";
            // Both placeholders are themselves localized: the game name comes from
            // practiceMenu_{Type}Game and the rank from its numeric value, so rank 2 gives
            // achievements_Rank_2.
            outputs[0].text = LanguageHelper.GetText(
                    titleKey,
                    LanguageHelper.GetText($"practiceMenu_{achievement.Type}Game"),
                    LanguageHelper.GetText($"achievements_Rank_{(int)achievement.Rank}"));

            outputs[1].text = LanguageHelper.GetText(
                    descriptionKey,
                    Mathf.Abs(achievement.HighScore).ToString(),
                    LanguageHelper.GetText($"practiceMenu_{achievement.Type}Game"));
        }

        return newObj;
    }

    private void Awake()
    {
        persistence = PersistenceManager.Instance;
    }

    private void UpdateAchievementsList(Profile profile)
    {
        foreach (var item in achievements)
        {
            var newObj = InstantiateAchievementById(item.Id, achievementsAnchor.transform, item);

            if (!persistence.IsAchievementUnlocked(item.Id, profile))
            {
                var images = newObj.GetComponentsInChildren<Image>();

                // set image transparency
                var col = images[0].color;
                col.a = 0.5f;

                // set background image to transparent and set medal image to grey

                images[0].color = col;
                images[1].color = unachievedColor;
            }
        }
    }
}
