/*
 * Debug dump helpers whose public calls compile away unless DEBUG is defined; the private helpers
 * return an empty string.
 */
using UnityEngine;
using System;
using System.Diagnostics;

public static class Dump
{

	[Conditional("DEBUG")]
	public static void Class(object obj)
	{
	}

	private static string _Class(object obj, int hierarchy = 0)
	{
		return string.Empty;
	}

	[Conditional("DEBUG")]
	public static void Object(object obj)
	{
	}

	private static string _Object(object obj, int hierarchy = 0)
	{
		return string.Empty;
	}
	
}
