/*
 * Awards coins when the object named Avatar enters the trigger. It spawns the collected effect
 * here, returns the coin to its pool, adds the coin multiplier to the total and per-run coins, and
 * records mission progress.
 */
using UnityEngine;
using EasyMobile;

public class Coin : MonoBehaviour {
	public GameObject collectedPrefab;
	
	private void OnTriggerEnter(Collider collider) {
		if (collider.name == "Avatar") {
			GameObject collected = Instantiate(collectedPrefab);
			collected.transform.parent = transform.parent;
			collected.transform.position = transform.position;
			
			GetComponent<PoolableObject>().ReturnToPool();
			int amt = 1 * GameData.instance.coinMultiplier;
			GameData.instance.coins += amt;
			GameData.instance.coinsThisRun += amt;
			DailyMissionRegistry.instance.RegisterProgress("CollectCoins", amt);
			SoundManager.instance.PlayEffect("RetroCoinCollect");
		}
	}
}
