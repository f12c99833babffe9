using UnityEngine;

/// <summary>
/// The loading overlay: one "SystematicLoading" object while a request or store operation runs.
/// </summary>
public static class SystematicLoading
{
	static GameObject overlay;

	/// <summary>Does nothing while the overlay is up.</summary>
	public static void Create()
	{
		if( overlay != null ) return;
		overlay = new GameObject( "SystematicLoading" );
	}

	/// <summary>Does nothing while no overlay is up.</summary>
	public static void Destroy()
	{
		if( overlay != null ) Object.Destroy( overlay );
		overlay = null;
	}
}
