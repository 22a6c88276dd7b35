// Stands in for SpriteStudio 5's Script_SpriteStudio_RootEffect (the effect root named by the play-end callback type).
public class Script_SpriteStudio_RootEffect : UnityEngine.MonoBehaviour
{
	public Library_SpriteStudio.FunctionCallBackPlayEndEffect FunctionPlayEnd;
}
