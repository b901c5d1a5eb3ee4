/*
 * Exposes the last-awakened instance and its playerLogo sprite statically.
 */
using UnityEngine;

public class Lib_sprite : MonoBehaviour
{
    public static Lib_sprite sprite;
    public Sprite playerLogo;

    private void Awake()
    {
        sprite = this;
    }
}
