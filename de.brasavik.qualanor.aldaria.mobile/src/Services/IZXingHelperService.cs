/*
 * Declares choosing one ZXing camera resolution from a list by comparing it with the display
 * aspect ratio.
 */
using System.Collections.Generic;
using ZXing.Mobile;

namespace de.brasavik.qualanor.aldaria.mobile.Services
{
	public interface IZXingHelperService
	{
		CameraResolution SelectLowestResolutionMatchingDisplayAspectRatio(List<CameraResolution> availableResolutions);
	}
}
