namespace App.Define.Battle
{
	/// <summary>
	/// マップオブジェクトの種類.
	/// </summary>
	public enum MapObjectType
	{
		block,
		treasure,
	}
}
