/*
 * Keeps the header's level, experience bar, name, coin and ticket labels in step with
 * GameDataManager. Start subscribes each setter to its change delegate and calls each once, and
 * OnDestroy removes the same handlers.
 */
using UnityEngine;
using Talrora.Net;

public class PlayerInfoController : MonoBehaviour {

	public UISysFontLabel	labelLevel;
	public UISlider			expBar;
	public UISysFontLabel	labelPlayerName;
	public UISysFontLabel	labelExpPercent;
	public UISysFontLabel	labelMoney;
	public UISysFontLabel	labelTicket;

	void Start () {
		Talrora.GameDataManager.ChangeExpDelegate += SetExp;
		Talrora.GameDataManager.ChangeMoneyDelegate += SetMoney;
		Talrora.GameDataManager.ChangeTicketDelegate += SetTicket;
		Talrora.GameDataManager.LevelupDelegate += SetLevel;

		labelPlayerName.Text = Talrora.GameDataManager.PlayerInfo.player_name;
		labelPlayerName.FontName = string.Empty;

		SetLevel ();
		SetExp ();
		SetMoney ();
		SetTicket ();
	}

	void OnDestroy () {
		Talrora.GameDataManager.ChangeExpDelegate -= SetExp;
		Talrora.GameDataManager.ChangeMoneyDelegate -= SetMoney;
		Talrora.GameDataManager.ChangeTicketDelegate -= SetTicket;
		Talrora.GameDataManager.LevelupDelegate -= SetLevel;
	}

	void SetExp(){
		// Each setter skips updates while the component is disabled.
		if (!enabled) {
			return;
		}

		roc_town_info info = Talrora.GameDataManager.TownInfo;
		// Progress is measured within the current level, e.g. base 100, next 200 and experience
		// 150 give 0.5, shown as 50%. The percent is capped at 99, and a span of zero or less
		// shows Max with an empty bar.
		long next = (long)info.next_exp - (long)info.base_exp;

		if(  next > 0 ) {
			float value = Mathf.Clamp01((float)( info.experience - info.base_exp ) / next);
			expBar.sliderValue = value;
			int nPercent = (int)Mathf.Clamp(value*100,0,99);
			labelExpPercent.Text = nPercent.ToString()+"%";
		}else{
			expBar.sliderValue = 0;
			labelExpPercent.Text = "Max";
		}
	}
	
	void SetLevel(){
		if (!enabled) {
			return;
		}
		roc_town_info info = Talrora.GameDataManager.TownInfo;	
		labelLevel.Text = info.level.ToString();
	}
	
	void SetMoney(){
		if (!enabled) {
			return;
		}
		roc_player_info info = Talrora.GameDataManager.PlayerInfo;	
		labelMoney.Text = info.money.ToString();
	}
	
	void SetTicket(){
		if (!enabled) {
			return;
		}
		roc_player_info info = Talrora.GameDataManager.PlayerInfo;	
		labelTicket.Text = info.total_ticket.ToString();
	}
}
