/*
 * Serializable settings for one tutorial step: title and text keys, delay, arrow cell, cell
 * options, an optional unit or bonus to spawn on a tile, and GUI sub-events.
 */
using UnityEngine;

namespace melritec.unity.cosmo
{
[System.Serializable]
public class TutorialEvent
{
	public string TitleTextId;
	public string TextId;
	public float DelayShowingText = 0.0f;
	public Vector2 ArrowMapPos; //если 0,0 то не показывать
    public bool DestroyArrowOnShootEnd = false;

    public bool blockOtherCell = false;
    public bool HalfTransparentOtherCell = false;

    public Unit RespUnit = null;
    public bool isRespBonus = false;
    public BonusInfoType RespBonusType;
    public BonusInfoParam RespBonusParam;
    public Tile RespTile = null;

	public GUITutorialEvent[] GUIEvents;
    
    public bool ContinueAfterEndTurn = false;
}
}
