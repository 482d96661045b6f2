/*
 * Serializable data for one hint: an optional picture and the localization ids for its title and
 * body.
 */
using System;
using UnityEngine;

namespace melritec.unity
{
    [Serializable]
    public class ToolTip
    {
        public Texture2D Picture;
        public String TitleTextId;
        public String TextId;
    }
}
