/*
 * Enums and a parameterless callback type for transition settings: where to render, which effect,
 * and how colour and gradients are applied.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TransitionsPlus
{
    public enum RenderMode { FullScreen, InsideUI, VR }
    [InspectorOrder(InspectorSort.ByName, InspectorSortDirection.Ascending)]
    public enum TransitionType
    {
        Fade, Mosaic, Dissolve, Tiles, Shape,
        /// <summary>
        /// Explicit values start new blocks and later names count up from them: DoubleWipe is 21
        /// and CrossWipe 22.
        /// </summary>
        Wipe = 20, DoubleWipe, CrossWipe, CircularWipe,
        Burn = 30, BurnSquare, Splash = 33,
        SeaWaves = 40,
        Screen = 50,
        Smear = 100,
        Slide = 110, DoubleSlide, Cube,
        Melt = 120,
        Circles = 130,
        Spiral = 140,
        Pixelate = 150,
        TilesProgressive = 160,
        Warp = 170,
        Ripple = 180
    }
    public delegate void OnSettingsChanged();
    public enum ColorMode { SingleColor, Gradient, Texture }
    public enum GradientMode { Opacity, Time = 10, SpatialRadial = 20, SpatialHorizontal, SpatialVertical }
}
