/*
 * Holds a gift button's background sprite and text label, with no behaviour of its own.
 */
using UnityEngine;

namespace TalviNia.Gifting
{
    public class GiftItemButton : MonoBehaviour
    {
        public UISprite background;
        public UILabel text;
    }

}
