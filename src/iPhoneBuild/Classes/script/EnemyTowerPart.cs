/*
 * Implements one tower block. It regrows and idles, shoots when the tower calls FireShot, and as a
 * cannon it fires a laser when unhit with metal.
 */
using System;
using UnityEngine;

public class EnemyTowerPart : EnemyScript {
	[Serializable]
	public class Sounds {
		public AudioClip[] death;
		public AudioClip fire;
		public AudioClip laser;
	}
	public Sounds sounds;
	public bool cannon;
	private EnemyTower myTower;
	public Transform mouth;
	
    public TowerData data = new TowerData();
    public override EnemyData DataHolder { get { return data; } }
    [Serializable]
    public class TowerData : EnemyData
    {
    }

    public override void ControlledStart()
    {
		normal.SetActiveRecursively(true);
		sliced.SetActiveRecursively(false);
		collider.enabled = true;
		
		normal.animation.Rewind();
		normal.animation.Play("TowerPartGrow");
        imperviousToDashes = true;

        base.ControlledStart();

		// This is set after base.ControlledStart, so this value overrides whatever the base sets.
		deathAnimPlaying = false;
    }

    public override void StartBehaviour(Transform player, EnemyData enemyData, int index)
    {
        base.StartBehaviour(player, enemyData, index);
		// This is set after the base call, so a started block always ends up Active.
		State = EnemyState.Active;
    }

    public override void HandleSlice(bool skipFinnSlice)
    {
		SoundPlayer.CreateSourceAtPoint(sounds.death, transform);
        base.HandleSlice(skipFinnSlice);
        SliceHandling.Instance.IncreaseCombo();
    }
	
	public void ControlledUpdate () {
		base.Update();
		
		// Falls back to the idle loop for its type whenever no clip, such as grow or rise, is
		// playing.
		if (!normal.animation.isPlaying) {
			if (cannon) {
				normal.animation.Play("TowerIdleCannon");
			} else {
				normal.animation.Play("Tower_IdleNormal");
			}
		}
	}
    public override void Unhit(bool metal = true) {
		base.Unhit(metal);
		
		// A metal unhit on a cannon also marks the tower's LaserFired, which blocks the no-laser
		// achievement in EnemyTower.Die.
		if (cannon && metal) {
			FireLaser();
		}
	}
	
	private void FireLaser() {
        ((EnemyTower)Group).LaserFired = true;
        ShotsHandler.Instance.StartLaser(mouth.gameObject, 0.5f);
		SoundPlayer.CreateSourceAtPoint(sounds.laser, transform);
	}
	
	public void FireShot() {
		if (cannon) {
            ShotsHandler.Instance.FireProjectile(mouth.position, mouth.position + Vector3.left);
			SoundPlayer.CreateSourceAtPoint(sounds.fire, transform);
		}
	}

    /// <summary>
    /// Left empty; EnemyTower.Restart resets its blocks through ControlledStart.
    /// </summary>
    public override void Restart()
    {
    }
}
