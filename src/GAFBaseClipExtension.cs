/*
 * Adds helpers to GAF clips that switch the played timeline by symbol name, check whether playback
 * is inside a labeled sequence, read frame count and duration, and change color or alpha.
 * SetSymbolName resolves a name through GetTimelineID and passes the id to LoadTimeline.
 * LoadTimeline rebuilds the clip on that timeline, keeps its settings and starts playing.
 */
using System.Collections.Generic;
using GAFInternal.Assets;
using GAFInternal.Core;
using GAFInternal.Data;
using UnityEngine;

public static class GAFBaseClipExtension
{
	private const string movieClipInitializedAssert = "GAFBaseClipExtension.{0} called on a GAFBaseClip named '{1}' which is not initialized.";
	private const string movieClipLoadedAssert = "GAFBaseClipExtension.{0} called on a GAFBaseClip named '{1}' which is initialized but not loaded.";

	private const string GetSymbolNameMethod = "GetSymbolName";

	private const string SetSymbolNameMethod = "SetSymbolName";
	private const string SetSymbolNameWarning = "GAFBaseClip named '{0}' doesn't have a timeline named '{1}'.";

	private const string ReachedLabelMethod = "ReachedLabel";
	private const string ReachedLabelWarning = "GAFBaseClip named '{0}' is missing requested label '{1}' in animation '{2}'.";

	private const string GetCurrentFrameMethod = "GetCurrentFrame";

	private const string GetFramesCountMethod = "GetFramesCount";

	private const string GetDurationInSecondsMethod = "GetDurationInSeconds";

	private const string GetTimelineIDMethod = "GetTimelineID";

	private const string LoadTimelineMethod = "LoadTimeline";
	private const string LoadTimelineAssert = "GAFBaseClipExtension.LoadTimeline called on GAFBaseClip named '{0}' with an invalid timelineId";

	private const string SetColorAssert = "GAFBaseClipExtension.SetColor called on a GAFBaseClip named '{0}' which doesn't have its individual material.";

	private const string SetAlphaAssert = "GAFBaseClipExtension.SetAlpha called on a GAFBaseClip named '{0}' which doesn't have its individual material.";

	/// <summary>
	/// Returns the same object typed as IGAFMovieClip, through which ReachedLabel and the
	/// frame-count, duration and play calls reach the interface members.
	/// </summary>
	public static IGAFMovieClip MovieClip(this GAFBaseClip movieClip)
	{
		return movieClip;
	}

	public static void VerifyMovieClip(GAFBaseClip movieClip, string method, bool onlyInitialized = false)
	{
		if (!movieClip.isInitialized)
		{
			
		}

		if (!onlyInitialized && !movieClip.isLoaded)
		{
			
		}
	}

	public static string GetSymbolName(this GAFBaseClip movieClip)
	{
		// Passes true, so only initialization is checked; the name comes from the asset's timeline
		// for the clip's current timelineID.
		VerifyMovieClip(movieClip, GetSymbolNameMethod, true);

		return movieClip.asset.getTimeline(movieClip.timelineID).linkageName;
	}

	public static bool SetSymbolName(this GAFBaseClip movieClip, string symbolName, GAFWrapMode wrapMode)
	{
		VerifyMovieClip(movieClip, SetSymbolNameMethod);

		int timelineId = movieClip.GetTimelineID(symbolName);

		if (timelineId >= 0)
		{
			// The wrap mode is set before LoadTimeline so that it is part of the settings
			// LoadTimeline carries over to the rebuilt clip.
			movieClip.settings.wrapMode = wrapMode;
			movieClip.LoadTimeline(timelineId);

			return true;
		}
		else
		{
			Debug.LogWarningFormat(SetSymbolNameWarning, movieClip.asset.name, symbolName);
		}

		return false;
	}

	public static bool ReachedLabel(this GAFBaseClip movieClip, string label)
	{
		VerifyMovieClip(movieClip, ReachedLabelMethod);

		IGAFMovieClip anim = movieClip.MovieClip();
		uint idx = anim.sequenceNameToIndex(label);

		List<GAFSequenceData> sequences = movieClip.asset.getSequences(movieClip.timelineID);

		// An index at or past the sequence count has no sequence in this timeline; that case logs
		// a warning and returns false.
		if (idx < sequences.Count)
		{
			GAFSequenceData sequence = sequences[(int)idx];
			var curFrame = movieClip.internalFrameNumber;

			// Both bounds are inclusive: for a sequence spanning frames 10 to 20, frames 10 and 20
			// both count as reached, and frame 21 does not.
			return curFrame >= sequence.startFrame && curFrame <= sequence.endFrame;
		}
		else
		{
			Debug.LogWarningFormat(ReachedLabelWarning, movieClip.asset.name, label, movieClip.GetSymbolName());
		}

		return false;
	}

	public static uint GetCurrentFrame(this GAFBaseClip movieClip)
	{
		VerifyMovieClip(movieClip, GetCurrentFrameMethod);
		return movieClip.internalFrameNumber;
	}

	public static uint GetFramesCount(this GAFBaseClip movieClip)
	{
		VerifyMovieClip(movieClip, GetFramesCountMethod);
		return movieClip.MovieClip().getFramesCount();
	}

	public static float GetDurationInSeconds(this GAFBaseClip movieClip)
	{
		VerifyMovieClip(movieClip, GetDurationInSecondsMethod);
		return movieClip.MovieClip().duration();
	}

	public static int GetTimelineID(this GAFBaseClip movieClip, string symbolName)
	{
		VerifyMovieClip(movieClip, GetTimelineIDMethod);

		List<GAFTimelineData> timelines = movieClip.asset.getTimelines();
		foreach (GAFTimelineData timeline in timelines)
		{
			// A linear scan returns the first timeline whose linkage name matches exactly; -1
			// means no match, which is what SetSymbolName checks for.
			if (timeline.linkageName == symbolName)
				return (int)timeline.id;
		}

		return -1;
	}

	public static void LoadTimeline(this GAFBaseClip movieClip, int timelineId)
	{
		VerifyMovieClip(movieClip, LoadTimelineMethod);
		
		if (timelineId < 0)
		{
			
		}

		// Asset and settings are captured before clear(true), and settings are reassigned after
		// initialize. The reloaded clip therefore runs with the values held before the switch.
		GAFAnimationAssetInternal asset = movieClip.asset;
		GAFAnimationPlayerSettings settings = movieClip.settings;

		movieClip.clear(true);
		movieClip.initialize(asset, timelineId);

		movieClip.settings = settings;

		movieClip.reload();
		// Playback starts right away on the new timeline.
		movieClip.MovieClip().play();
	}

	//Color & Alpha

	public static Color GetColor(this GAFBaseClip movieClip)
	{
		return movieClip.settings.animationColorMultiplier;
	}

	public static void SetColor(this GAFBaseClip movieClip, Color color)
	{
		if (!movieClip.settings.hasIndividualMaterial)
		{
			
		}
		// Only the multiplier changes; the existing color offset is passed back unchanged.
		movieClip.setColorAndOffset(color, movieClip.settings.animationColorOffset);
	}

	public static float GetAlpha(this GAFBaseClip movieClip)
	{
		return movieClip.settings.animationColorMultiplier.a;
	}

	public static void SetAlpha(this GAFBaseClip movieClip, float alpha)
	{
		// This method ignores a null clip, while the other methods use the clip without a null
		// check.
		if (movieClip == null)
			return;
		if (!movieClip.settings.hasIndividualMaterial)
		{
			
		}

		// Color is a struct, so this edits a copy. The change takes effect only through
		// setColorAndOffset, which keeps the RGB multiplier and replaces alpha.
		Color color = movieClip.settings.animationColorMultiplier;
		color.a = alpha;

		movieClip.setColorAndOffset(color, movieClip.settings.animationColorOffset);
	}
}
