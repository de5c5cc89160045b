/*
 * Lets an animator set a border's inner color through one property.
 */
using System.Drawing;

namespace DaldeVia.animate
{
    /// <summary>
    /// アニメーターが動かす、グラデーション枠の内側の色。
    /// </summary>
    interface IGradientBorder
    {
        Color InnerColor { get; set; }
    }
}
