/*
 * Binds one HUD panel to the game player whose playerNum matches this panel's slot, and shows that
 * player's health and points as bar fills. Start hides the panel when there are fewer players than
 * its slot number. Otherwise it finds the matching player and registers itself on that player's
 * Combat and DamageHandler, which then call the update methods.
 */
using UnityEngine;
using Mirror;
using UnityEngine.UI;

public class PlayerUI : MonoBehaviour
{
    [SerializeField] int playerNum;

    [SerializeField] Image abilityBar;
    [SerializeField] Image ultimateBar;
    [SerializeField] Image characterProfile;
    [SerializeField] Image healthBar;

    GameObject myPlayer;
    Combat playerCombat;
    DamageHandler playerDamage;

    CustomNetworkManager room;
    private CustomNetworkManager Room
    {
        get
        {
            if (room != null) { return room; }
            return room = NetworkManager.singleton as CustomNetworkManager;
        }
    }

    private void Start()
    {
        // With two players, the slot 3 panel hides itself while slots 1 and 2 stay visible.
        if (Room.GamePlayers.Count < playerNum) {gameObject.SetActive(false); return;}

        foreach (NetworkGamePlayer player in Room.GamePlayers)
        {
            if (player.playerNum == playerNum)
            {
                myPlayer = player.gameObject;
                playerCombat = myPlayer.GetComponent<Combat>();
                playerCombat.playerUI = this;

                playerDamage = myPlayer.GetComponent<DamageHandler>();
                playerDamage.playerUI = this;}
        }
    }

    public void UpdatePointsUI(float points)
    {
        // Points fill the ability bar first, and only the excess goes to the ultimate bar. With
        // maxPoints 100 and maxUltPoints 50, 125 points give an ability fill of 1 and an ultimate
        // fill of 0.5.
        if (points <= playerCombat.maxPoints)
        { abilityBar.fillAmount = points / playerCombat.maxPoints; ultimateBar.fillAmount = 0; }
        else
        { abilityBar.fillAmount = 1; ultimateBar.fillAmount = (points - playerCombat.maxPoints) / playerCombat.maxUltPoints; }
    }

    public void UpdateHealthUI(float health)
    {
        // 90 health out of 100 maximum gives a 0.9 fill.
        healthBar.fillAmount = health / playerDamage.maxHealth;
    }
}
