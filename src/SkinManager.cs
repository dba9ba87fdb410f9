/*
 * Keeps which bird skins are unlocked, which one is selected and how many videos each video skin
 * still needs. These are loaded from PlayerPrefs on Awake and written back as they change. Each
 * skin is an index into the serialized animationNames and prices lists, so both need at least
 * skinsCount entries, and the selected skin's animation name decides its weapon. Most skins are
 * bought with coins, but the four video skins unlock once their watch counter reaches zero, and
 * unlocking also calls OnlineManager's SaveToGP.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinManager : BaseGameManager<SkinManager>
{    
    [SerializeField]
    List<string> animationNames;

    [SerializeField]
    List<int> prices;
    int currentSkin;
    List<bool> skinsUnlocked;

    public const int skinFor1Video = 2;
    public const int skinFor3Video = 12;
    public const int skinFor5Video = 4;
    public const int skinFor3_1Video = 14;
    /// <summary>
    /// Videos still needed for each video skin; they default to 1, 3, 5 and 3 when no saved value
    /// exists.
    /// </summary>
    int watchesLeftFor1Video, watchesLeftFor3Video, watchesLeftFor5Video, watchesLeftFor3_1Video;


    public static int skinsCount = 22;

    public enum WeaponType
    {
        WT_Beak,
        WT_Rifle,
        WT_Pistol,
        WT_ShotGun,
        WT_Knife
    }

    WeaponType weaponType;

    void Awake()
    {
        LoadFromSaves();
    }

    public void LoadFromSaves()
    {
        currentSkin = PlayerPrefs.HasKey("currentSkin") ? PlayerPrefs.GetInt("currentSkin") : 0;
        weaponType = GetWeaponType(currentSkin);
        skinsUnlocked = new List<bool>();
        // Skin 0 is always unlocked, and skin 18 is forced unlocked on every load whatever is
        // saved; the other flags default to locked.
        skinsUnlocked.Add(true);
        for (int i = 1; i < skinsCount; i++)
        {
            bool unlocked = PlayerPrefs.HasKey("skinUnlocked" + i.ToString()) ? PlayerPrefs.GetInt("skinUnlocked" + i.ToString()) == 1 : false;
            if (i == 18)
            {
                unlocked = true;
            }
            skinsUnlocked.Add(unlocked);
        }

        watchesLeftFor1Video = PlayerPrefs.HasKey("watchesLeftFor1Video") ? PlayerPrefs.GetInt("watchesLeftFor1Video") : 1;
        watchesLeftFor3Video = PlayerPrefs.HasKey("watchesLeftFor3Video") ? PlayerPrefs.GetInt("watchesLeftFor3Video") : 3;
        watchesLeftFor5Video = PlayerPrefs.HasKey("watchesLeftFor5Video") ? PlayerPrefs.GetInt("watchesLeftFor5Video") : 5;
        watchesLeftFor3_1Video = PlayerPrefs.HasKey("watchesLeftFor3_1Video") ? PlayerPrefs.GetInt("watchesLeftFor3_1Video") : 3;
    }

    public WeaponType GetWeaponType(int skinNumber)
    {
        // Four army animation names map to weapons, and every other name means the beak.
        if (animationNames[skinNumber] == "army_chick")
        {
            return WeaponType.WT_Rifle;
        }
        if (animationNames[skinNumber] == "army_chicken")
        {
            return WeaponType.WT_Knife;
        }
        if (animationNames[skinNumber] == "army_pigeon")
        {
            return WeaponType.WT_ShotGun;
        }
        if (animationNames[skinNumber] == "army_seagull")
        {
            return WeaponType.WT_Pistol;
        }        
        return WeaponType.WT_Beak;
    }

    public WeaponType GetCurrentWeaponType()
    {
        return weaponType;
    }

    public string GetAnimationName(int skinNumber)
    {
        return animationNames[skinNumber];
    }

    public int GetCurrentSkin()
    {
        return currentSkin;
    }

    public bool IsSkinUnlocked(int n)
    {
        return skinsUnlocked[n];
    }

    public void UnlockSkin(int n)
    {
        skinsUnlocked[n] = true;
        // All flags from skin 1 up are rewritten, not only the new one. Skin 0 is never stored,
        // because loading always unlocks it.
        for (int i = 1; i < skinsCount; i++)
        {
            PlayerPrefs.SetInt("skinUnlocked" + i.ToString(), skinsUnlocked[i] ? 1 : 0);
        }
        PlayerPrefs.Save();
        OnlineManager.GetInstance().SaveToGP();
    }

    public string GetCurrentSkinName()
    {
        return animationNames[currentSkin];
    }

    public void SetCurrentSkin(int n)
    {
        currentSkin = n;
        weaponType = GetWeaponType(currentSkin);
        PlayerPrefs.SetInt("currentSkin", n);
        PlayerPrefs.Save();
    }

    public int GetSkinPrice(int n)
    {
        return prices[n];
    }

    public int GetUnlockedSkinsAmount()
    {
        int result = 0;
        foreach (bool unlocked in skinsUnlocked)
        {
            if (unlocked)
            {
                result++;
            }
        }
        return result;
    }

    public bool CanBuyBird()
    {
        for (int i = 0; i < skinsCount; i++)
        {
            // Skips the video skins, which are unlocked only by watching videos.
            if (!skinsUnlocked[i] && MainManager.GetInstance().GetCoins() >= prices[i] && i != skinFor1Video && i != skinFor5Video && i != skinFor3Video && i != skinFor3_1Video)
            {
                return true;
            }
        }
        return false;
    }

    public bool CanBuyNewBird()
    {
        // Reports each newly reachable highest skin index once. It finds the highest affordable,
        // locked, non-video skin and returns true only when that index is above the stored
        // couldBuyEver, which it then raises. With 5 stored and skins 3 and 7 affordable, it
        // stores 7 and returns true; later calls return false until a skin above 7 becomes
        // affordable.
        int couldBuyEver = PlayerPrefs.HasKey("couldBuyEver") ? PlayerPrefs.GetInt("couldBuyEver") : 0;
        int maxCouldBuy = 0;
        for (int i = 0; i < skinsCount; i++)
        {
            if (!skinsUnlocked[i] && MainManager.GetInstance().GetCoins() >= prices[i] && i != skinFor1Video && i != skinFor5Video && i != skinFor3Video && i != skinFor3_1Video)
            {
                if (i > maxCouldBuy)
                {
                    maxCouldBuy = i;
                }
            }
        }
        if (maxCouldBuy <= couldBuyEver)
        {
            return false;
        }
        PlayerPrefs.SetInt("couldBuyEver", maxCouldBuy);
        return true;
    }

    public int GetVideosLeftForVideoSkin(int n)
    {
        // Returns -1 for any skin that is not one of the four video skins.
        switch (n)
        {
            case skinFor1Video:
                return watchesLeftFor1Video;
            case skinFor3Video:
                return watchesLeftFor3Video;
            case skinFor5Video:
                return watchesLeftFor5Video;
            case skinFor3_1Video:
                return watchesLeftFor3_1Video;
        }

        return -1;
    }

    public void VideoWatchedForVideoSkin(int n)
    {
        // Each watch lowers that skin's counter and stores it. When the counter reaches zero or
        // below, the skin is unlocked, which also saves PlayerPrefs.
        switch (n)
        {
            case skinFor1Video:
                watchesLeftFor1Video--;
                PlayerPrefs.SetInt("watchesLeftFor1Video", watchesLeftFor1Video);
                if (watchesLeftFor1Video <= 0)
                {
                    UnlockSkin(n);
                }
                break;
            case skinFor3Video:
                watchesLeftFor3Video--;
                PlayerPrefs.SetInt("watchesLeftFor3Video", watchesLeftFor3Video);
                if (watchesLeftFor3Video <= 0)
                {
                    UnlockSkin(n);
                }
                break;
            case skinFor5Video:
                watchesLeftFor5Video--;
                PlayerPrefs.SetInt("watchesLeftFor5Video", watchesLeftFor5Video);
                if (watchesLeftFor5Video <= 0)
                {
                    UnlockSkin(n);
                }
                break;
            case skinFor3_1Video:
                watchesLeftFor3_1Video--;
                PlayerPrefs.SetInt("watchesLeftFor3_1Video", watchesLeftFor3_1Video);
                if (watchesLeftFor3_1Video <= 0)
                {
                    UnlockSkin(n);
                }
                break;
        }
    }

    public int GetRandomUnlockedSkin()
    {
        // Skin 0 is always unlocked after loading, so the list is never empty and the random pick
        // has a valid range.
        List<int> bestSkinsNumbers = new List<int>();
        for (int i = 0; i < skinsCount; i++)
        {
            if (IsSkinUnlocked(i))
            {
                bestSkinsNumbers.Add(i);
            }
        }
        return bestSkinsNumbers[Random.Range(0, bestSkinsNumbers.Count)];
    }
}
