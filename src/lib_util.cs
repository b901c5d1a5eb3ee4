/*
 * Two lookups: whether any pro-player JSON entry's avatar value maps to a given avatar number, and
 * finding a sprite by name in an array.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class lib_util : MonoBehaviour
{
    public static lib_util util;

    public void Awake()
    {
        util = this;
    }

    public bool IsContainAvatarInProPlayerList(int avatarNum, List<JSONObject> proPlayerList)
    {
        // The Count check short-circuits an empty list to false before filtering.
        return (proPlayerList.Count > 0 && proPlayerList.FindAll(CheckProPlayerAvatar(avatarNum)).Count > 0);
    }

    private System.Predicate<JSONObject> CheckProPlayerAvatar(int avatarNum)
    {
        return delegate (JSONObject proPlayer)
        {
            int key = -1;
            
            if(proPlayer.HasField("avatar"))
            {
                // The avatar string is parsed and integer-divided by 10 before comparing, so "123"
                // matches avatarNum 12; an entry without "avatar" keeps -1.
                key = int.Parse(Format.ToString(proPlayer["avatar"])) / 10;
            }
      
            return key == avatarNum;
        };
    }

    /// <summary>
    /// Returns the first sprite whose name matches exactly, or null when none does.
    /// </summary>
    public static Sprite GetSpriteByName(Sprite[] sprites, string spriteName)
    {
        return System.Array.Find(sprites, delegate (Sprite item)
        {
            return item.name == spriteName;
        });
    }

    public static Sprite GetSpriteByName(Sprite[] sprites, StringBuilder spriteName)
    {
        return System.Array.Find(sprites, delegate (Sprite item)
        {
            // The builder is converted for every compared item, so changes made to it between
            // calls take effect.
            return item.name == spriteName.ToString();
        });
    }
}
