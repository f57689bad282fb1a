/*
 * Immutable width and height pair, with helpers to build one from the current screen size and to
 * test whether it matches that size.
 */
using UnityEngine;

namespace Camera_GUI.GUI
{
    internal struct Resolution
    {
        public Resolution(int width, int height)
            : this()
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public bool IsCurrent
        {
            get { return Width == Screen.width && Height == Screen.height; }
        }

        public static Resolution Current
        {
            get { return new Resolution(Screen.width, Screen.height); }
        }
    }
}
