/*
 * True only when Unity reports a carrier data or local network route; no host is contacted.
 */
using UnityEngine;

public static class Reachability 
{
	public static bool IsReachable()
	{
		switch( UnityEngine.Application.internetReachability )
		{
		case NetworkReachability.ReachableViaCarrierDataNetwork:
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			return true;
		default:
			return false;
		}
	}
}
