/*
 * Fills one skill row of the character status popup. Awake creates a SkillRowView on this object,
 * ClearData disables it, and each InitData overload hands the row one kind of skill data, so Awake
 * must have run before any other call.
 */
using App.Api.DomainModel;
using App.View.Character.Common;
using UnityEngine;

public class StatusMenuBattleSkill : MonoBehaviour
{
	// 基本情報
	private SkillRowView rowView;
	
	bool _isPotentialOpened = false;
    internal bool IsPotentialOpened { private get { return _isPotentialOpened; } set { _isPotentialOpened = value; }}

    void Awake()
    {
        InitReferences();
	}

	private void InitReferences() {
		// 基本情報
		this.rowView = SkillRowView.CreateInstance(this.gameObject, true);
		
	}

	public void ClearData() {
		// The status menu calls this on every slot before any InitData, so a slot that receives no
		// data is left in this disabled state.
		this.rowView.Disable = true;
	}

	internal void InitData(BattleSkillInfo battleSkillInfo, int useTimes)
    {
		this.rowView.BattleSkillInfo = battleSkillInfo;
		this.rowView.SkillUseTimes   = useTimes;
	}

	internal void InitData(SpecialSkillInfo specialSkillInfo, int turn)
	{
		this.rowView.SpecialSkillInfo = specialSkillInfo;
		this.rowView.SpecialSkillWaitTurn = turn;
	}

	internal void InitData(ComboSkillInfo comboSkillInfo)
	{
		this.rowView.ComboSkillInfo = comboSkillInfo;
	}
	
	internal void InitData(AbilityInfo abilityInfo)
	{
		this.rowView.AbilityInfo = abilityInfo;
	}
	
}
