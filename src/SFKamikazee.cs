using UnityEngine;

/// <summary>
/// Once a tentacle touches it or it dies, it explodes after a delay and injures the goo if within
/// ExplosionRadius.
/// </summary>
public class SFKamikazee : MonoBehaviour {
  private bool _triggered = false;
  private SFEnemy _enemy;
  private Vector3 _colliderOffset;
  public Animator anim;
  public Transform bomb;
  public Transform explosion;
  public float ExplosionTimer = 2f;
  public float ExplosionRadius = 6f;
  public float AddExtraTimeOnDeath = 1f;
  AudioSource _audioSource;
  float _triggerTime = -1;
  
	
  void Start () 
  {
    var notifier = GetComponentInChildren<SFCollisionNotifier>();
    notifier.TriggerEnterHandler = TriggerHandler;
    BoxCollider2D boxCollider = notifier.gameObject.GetComponent<BoxCollider2D>();

    _colliderOffset = boxCollider.offset;
    
    // Create a bomb guy
    _enemy = GetComponent<SFEnemy>();
    // Kept unbreakable so a hit cannot remove it before it explodes; re-enabled right before Kill.
    _enemy.IsBreakable = false;

    _enemy.OnDeath += delegate()
      {
        // Death triggers the explosion; Trigger then overwrites this time with ExplosionTimer
        // unless already triggered.
        _triggerTime = Time.time + AddExtraTimeOnDeath;
        Trigger();
      };
  }

  // Updates if we need
  public void Update()
  {
    if (_audioSource == null)
    {
      _audioSource = GetComponentInChildren<AudioSource>();
    }
    // Check if the contact has been made
    if (!_triggered)
    {
      return;
    }
    
    // Explosion conditions
    if (Time.time > _triggerTime && _triggerTime > 0)
    {
      if (bomb != null && bomb.gameObject != null)
      {
        Destroy(bomb.gameObject);
      }
      Instantiate(explosion, transform.position, explosion.rotation);
      _enemy.IsBreakable = true;
      _enemy.Kill(false);
      _audioSource.Play();

      // Check if player is around there
      SFGoo goo = SFGooGlobals.FindGoo();
      // Distance is measured from the collider center, not the pivot, to the goo's average
      // position.
      float distance = (goo.GetAveragePos() - transform.position - _colliderOffset).magnitude;
      
      if (distance <= ExplosionRadius)
      {
        goo.Injure();
      }

      // Invalidates the time so that it won't be called anymore
      _triggerTime = -1;
    }
  }

  // Trigger the attack if the sleeping thing hits the specific collider
  private void Trigger()
  {
    // Repeated tentacle contacts must not restart the fuse.
    if (_triggered)
    {
      return;
    }

    _triggered = true;
    _triggerTime = Time.time + ExplosionTimer;
    anim.SetTrigger("Attack");
  }

  /// <summary>
  /// Handles the trigger.
  /// </summary>
  /// <param name="collider">Collider 2d.</param>
  private void TriggerHandler(Collider2D collider)
  {
    if (collider.gameObject.GetComponent<SFTentacle>() != null)
    {
      Trigger();
    }
  }
}
