/*
 * Declares an empty class whose constructor does nothing at all.
 */
using UnityEngine;

public class AppDriverProxy
{
	public AppDriverProxy()
	{
	}
}
