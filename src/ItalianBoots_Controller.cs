/*
 * Boots part that supplies the jump length upgrade and a fall attack whose damage and strength
 * come from upgrades; the jump, fall and dive states call into it.
 */
using UnityEngine;

public class ItalianBoots_Controller : CollectiblePart
{
		public bool canDoubleJump;

		Player_CharacterController player;
		public Player_Attack fallAttack;
		public UpgradeFloat jumpLengthsPerSpeed = new UpgradeFloat (15, 0.333f);
		public UpgradeInt attackDamage = new UpgradeInt (1, 0, 1, 1);
		public UpgradeStrength attackStrength = new UpgradeStrength (CombatSystem.Hit_Strength.SOFT,
				CombatSystem.Hit_Strength.SOFT,
				CombatSystem.Hit_Strength.MEDIUM,
				CombatSystem.Hit_Strength.HARD);

		protected override IUpgradableValue[] UpgradeValues {
				get {
						return new IUpgradableValue[] { 
								jumpLengthsPerSpeed,
								attackDamage,
								attackStrength
						};
				}
		}

		public override void PartIsCollected ()
		{
				fallAttack.AwakeAttack ();			
				fallAttack.SetAttack (player);
		
				player = transform.parent.GetComponent<Player_CharacterController> ();
		}

		void FixedUpdate ()
		{
				// Double jump is re-enabled on each physics step in which the worn boots touch
				// ground.
				if (!isCollectible && player != null && (player.currentState.CheckGround ())) {	
						canDoubleJump = true;				
				}
		}

		public float GetJumpLengths ()
		{
				return (float)jumpLengthsPerSpeed;
		}

		/// <summary>
		/// Re-arms the fall attack and copies the upgraded damage and strength onto it, so later
		/// DoDamage calls use current upgrade levels.
		/// </summary>
		public void SetDamage ()
		{
				fallAttack.SetAttack (player);

				fallAttack.attack_Damage = attackDamage;
				fallAttack.attack_Strength = attackStrength;
		}

		public void DoDamage ()
		{
				fallAttack.DoDamage ();
		}
}
