/// <summary>
/// Menu that adds nothing to CMenu's animated show and hide.
/// </summary>
public class InGameSplash : CMenu
{
	#region Editor fields

	#endregion

	#region Control fields + properties

	#endregion

	#region Initialization

	#endregion
}
