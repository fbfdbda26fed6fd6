/// <summary>
/// Map1 overrides both setup steps but only passes them through to GameOrganizer's versions.
/// </summary>
public class Map1 : GameOrganizer
{
    public override void SetupGame()
    {
        base.SetupGame();
    }
    public override void LateSetupGame()
    {
        base.LateSetupGame();
    }
}
