using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talrora
{
	/// <summary>
	/// Creates message popups: a "PopUpWindow" object with a "Label" child and one tap target
	/// per button ("ButtonOk", or "ButtonYes" and "ButtonNo").
	/// </summary>
	public static class PopUpWindowFactory
	{
		public static PopUpWindow CreateOk( string text )
		{
			return Create( text, null, null, true );
		}

		/// <summary>With playSE false the OK tap closes the popup silently.</summary>
		public static PopUpWindow CreateOkLocalize( string key, Action onOk = null, bool playSE = true )
		{
			return Create( Localization.instance.Get( key ), onOk, null, playSE );
		}

		public static PopUpWindow CreateYesNo( string text, Action onYes, Action onNo )
		{
			return Create( text, onYes, onNo ?? delegate {}, true );
		}

		public static PopUpWindow CreateYesNoLocalize( string key, Action onYes, Action onNo )
		{
			return CreateYesNo( Localization.instance.Get( key ), onYes, onNo );
		}

		/// <summary>A null onNo makes an OK popup.</summary>
		static PopUpWindow Create( string text, Action onYes, Action onNo, bool playSE )
		{
			GameObject go = new GameObject( "PopUpWindow" );
			PopUpWindow window = go.AddComponent<PopUpWindow>();
			window.onYes = onYes;
			window.onNo = onNo;
			window.playSE = playSE;

			GameObject label = new GameObject( "Label" );
			label.transform.parent = go.transform;
			label.AddComponent<UISysFontLabel>().Text = text;

			if( onNo == null ) {
				AddButton( window, "ButtonOk", "OnYes" );
			} else {
				AddButton( window, "ButtonYes", "OnYes" );
				AddButton( window, "ButtonNo", "OnNo" );
			}
			return window;
		}

		static void AddButton( PopUpWindow window, string name, string functionName )
		{
			GameObject button = new GameObject( name );
			button.transform.parent = window.transform;
			UIButtonMessage message = button.AddComponent<UIButtonMessage>();
			message.target = window.gameObject;
			message.functionName = functionName;
		}
	}

	/// <summary>
	/// An open popup; a button tap closes it and then runs that button's callback.
	/// </summary>
	public class PopUpWindow : MonoBehaviour
	{
		static readonly List<PopUpWindow> opened = new List<PopUpWindow>();

		/// <summary>Popups not yet closed, oldest first (destroyed ones, e.g. by a scene load, drop out).</summary>
		public static List<PopUpWindow> Opened
		{
			get { opened.RemoveAll( p => p == null ); return opened; }
		}

		public Action onYes;
		public Action onNo;
		public bool playSE;

		public string Text
		{
			get { return transform.Find( "Label" ).GetComponent<UISysFontLabel>().Text; }
		}

		void Awake()
		{
			opened.Add( this );
		}

		void OnDestroy()
		{
			opened.Remove( this );
		}

		void OnYes()
		{
			Close( onYes, onNo == null ? SoundPlayer.SE.COMMON_OK : SoundPlayer.SE.Decide );
		}

		void OnNo()
		{
			Close( onNo, SoundPlayer.SE.Return1 );
		}

		void Close( Action callback, SoundPlayer.SE se )
		{
			// Removal also refuses a second tap before the object is gone.
			if( !opened.Remove( this ) ) return;
			if( playSE ) SoundPlayer.PlaySE( se );
			Destroy( gameObject );
			if( callback != null ) callback();
		}
	}
}
