/*
 * Polls the required widget's colour every frame, in edit mode too, and calls MarkAsChanged once
 * whenever it differs from the last colour seen.
 */
using UnityEngine;

[RequireComponent( typeof( UIWidget ) )]
[ExecuteInEditMode]
[AddComponentMenu( "NGUI/UI/UIWidget Change Checker" )]
public class UIWidgetChangeChecker : MonoBehaviour {
	private UIWidget m_widget;
	private Color m_prevColor;

	void Awake () {
		m_widget = GetComponent<UIWidget>();
		if( m_widget != null ){
			m_prevColor = m_widget.color;
		}
	}
	
	void Update () {
		if( m_widget == null ){
			return;
		}
		if( m_prevColor != m_widget.color )
		{
			m_prevColor = m_widget.color;
			m_widget.MarkAsChanged();
		}	
	}
}
