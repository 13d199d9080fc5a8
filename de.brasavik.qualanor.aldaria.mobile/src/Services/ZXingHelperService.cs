/*
 * Picks the camera resolution whose height-to-width ratio is nearest the display's ratio. When the
 * display is not in portrait, its sides are swapped, so both ratios are compared in the same
 * orientation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using ZXing.Mobile;

namespace de.brasavik.qualanor.aldaria.mobile.Services
{
	public class ZXingHelperService : IZXingHelperService
    {
        public CameraResolution SelectLowestResolutionMatchingDisplayAspectRatio(List<CameraResolution> availableResolutions)
        {
            CameraResolution result = null;

			//PORTRAIT_MODE Sets the camera to compensate when in portrait mode
			var width = (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait) ? DeviceDisplay.MainDisplayInfo.Width : DeviceDisplay.MainDisplayInfo.Height;
			var height = (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Portrait) ? DeviceDisplay.MainDisplayInfo.Height : DeviceDisplay.MainDisplayInfo.Width;
			// Both operands are doubles, so this is floating-point division; e.g. a 1080x1920
			// portrait display gives 0.5625, which matches a 1920x1080 camera mode exactly
			// (1080/1920).
			var displayAspectRatio = width / height;
            var displayAspectRatioDiff = Double.MaxValue;
            // The list is walked widest first, and only a strictly smaller difference replaces the
            // pick, so among resolutions with equal ratios the widest one is kept.
            foreach (var resolution in availableResolutions.OrderByDescending(x => x.Width))
            {
                // PORTRAIT_MODE Sets the camera to compensate when in portrait mode
                var resolutionAspectRatio = (double)resolution.Height / (double)resolution.Width;
                if (Math.Abs(resolutionAspectRatio - displayAspectRatio) < displayAspectRatioDiff)
                {
                    displayAspectRatioDiff = Math.Abs(resolutionAspectRatio - displayAspectRatio);
                    result = resolution;
                }
            }
            // Null when the list is empty.
            return result;
        }
    }
}
