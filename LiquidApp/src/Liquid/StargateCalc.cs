/*
 * Computes fullscreen and zoomed client rectangles by passing the stored client size, converted to
 * native types, into the native liquid selection functions. The native rectangle each call fills
 * is converted back to a UI Rect. If a native call reports failure, the method logs an error and
 * returns the result of the matching StargateCalcsMock method, built with the same client size.
 */
using System.Windows;
using UI.Interfaces;
using UI.Logic;
using static LiquidFFI.Methods;
using LiquidFFI;
using static Liquid.Converters;

namespace Liquid
{
    public class StargateCalc : IStargateCalcs
    {
        /// <summary>
        /// Set once in the constructor and used as the client size in every calculation.
        /// </summary>
        Size ClientSize { get; }
        public StargateCalc(Size clientSize) {this.ClientSize = clientSize;}

        public unsafe Rect FullscreenRect(Size monitorSize)
        {
            // Zeroed output struct whose address the native call fills; it is converted only when
            // the result is ok.
            var rust_rect = new liquid_rect_t();
            var result = new Result(liquid_selection_get_fullscreen_rect(
                Converters.ToLiquid(this.ClientSize), Converters.ToLiquid(monitorSize), &rust_rect));
            if (!result.IsOk)
            {
                Logger.ErrorMessage("Could not get a fullscreen rect from liquid, " +
                    "defaulting to UI calc...");
                return new StargateCalcsMock(ClientSize).FullscreenRect(monitorSize);
            }
            else
            {
                return Converters.ToUI(rust_rect);
            }
        }

        public unsafe Rect ZoomedClientRect(Size monitorSize, Point monitorScale, float zoom)
        {
            // Same output-pointer pattern as FullscreenRect; the monitor scale and zoom are passed
            // through unchanged to the native call.
            var rust_rect = new liquid_rect_t();
            var result = new Result(liquid_selection_get_zoomed_client_rect(
                Converters.ToLiquid(this.ClientSize), Converters.ToLiquid(monitorSize), Converters.ToLiquid(monitorScale), zoom, &rust_rect));
            if (!result.IsOk)
            {
                Logger.ErrorMessage("Could not get a zoomed rect from liquid, " +
                    "defaulting to UI calc...");
                return new StargateCalcsMock(ClientSize).ZoomedClientRect(monitorSize, monitorScale, zoom);
            }
            else
            {
                return Converters.ToUI(rust_rect);
            }
        }
    }
}
