/*
 * Declares an empty UI screen type that adds nothing to ZalvanoUIBase.
 */
using UnityEngine;

public class StoryUI : ZalvanoUIBase
{
}
