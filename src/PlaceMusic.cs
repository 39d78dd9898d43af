using System;

/// <summary>
/// The music of a place: the name of the clip that MediaLibrary plays there.
/// </summary>
[Serializable]
public class PlaceMusic {
	public string clipName;
}
