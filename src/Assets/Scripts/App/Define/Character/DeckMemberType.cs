namespace App.Define.Character
{
	/// <summary>
	/// デッキのメンバーの役割.
	/// </summary>
	public enum DeckMemberType
	{
		/// <summary>
		/// リーダー.
		/// </summary>
		Leader,

		/// <summary>
		/// サブ1人目.
		/// </summary>
		Sub1,

		/// <summary>
		/// サブ2人目.
		/// </summary>
		Sub2,
	}
}
