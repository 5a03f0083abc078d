/*
 * Tracks hit points and lives for one object and turns each hit into stun, a damage cooldown,
 * sounds, effects, loot and possibly death. TakeDamage is the central path: it picks a stun length
 * from the hit's power and starts StunRecover, then, if damage is allowed, subtracts health,
 * raises OnDamageTaken, starts TakeDamageRecover to allow damage again, runs DamageFXCoroutine,
 * may call DropLoot, and calls Die once health reaches zero. Start must run before any hit,
 * because it fills health and lives and builds the HUD bar. LateUpdateMe is driven from outside
 * each frame to show or hide that bar and refresh its percentage. The bar is also hidden by
 * DisableStats whenever the Director's PlayableDirector plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using System;
using System.Globalization;
using UnityEngine.Playables;

[RequireComponent(typeof(Activator))]
public class Health : MonoBehaviour
{
    /// <summary>
    /// Copied into _livesRemaining by Start; each Die call takes one life off that copy.
    /// </summary>
    [SerializeField] private int _maxLife;
    /// <summary>
    /// Start and Revive set health to this value, and it is the denominator of the HUD percentage.
    /// </summary>
    [SerializeField] private int _maxHealth;
    [SerializeField] private bool _rotateOnDamage = false;
    [SerializeField] private bool _isInvinsibleOnDamage = false;
    [SerializeField] private bool _isInvinsible = false;
    [SerializeField] private bool _disappearOnDeath = true;
    [SerializeField] private int _livesRemaining;
    /// <summary>
    /// Holds the amount of the most recent hit that got past the damage gate in TakeDamage.
    /// </summary>
    [SerializeField] private int _damageTaken;
    [SerializeField] private int _currentHealth;
    /// <summary>
    /// Values assigned through this property are discarded, so health changes only through
    /// AddHealth, TakeDamage, Die and Revive.
    /// </summary>
    public int CurrentHealth { get => _currentHealth; set { } }
    public int MaxHealth { get => _maxHealth; set { } }
    public int LivesRemaining { get => _livesRemaining; }
    public int MaxLife { get => _maxLife; }
    private bool _isDead;
    private bool _isStunned;
    /// <summary>
    /// Cleared after every applied hit and set back to true by TakeDamageRecover or Revive; it
    /// gates health loss but not the stun.
    /// </summary>
    private bool _canTakeDamage = true;

    /// <summary>
    /// Receives the damage, hit direction, hit power and the invincibility duration worked out in
    /// TakeDamage.
    /// </summary>
    System.Action<int, Vector3, float, float> _onDamageTaken;
    /// <summary>
    /// Receives current health, which is already 0 when Die invokes it, then the hit point,
    /// direction and power.
    /// </summary>
    System.Action<int, Vector3, Vector3, float> _onDeath;
    System.Action _onRecover;
    System.Action<int> _onHealthRecovered;

    [Header("Recovery")]
    private float _stunRecoverTime = 3f;
    [SerializeField] private float _recoverStunSoft = 0.5f;
    [SerializeField] private float _recoverStunNormal = 1.7f;
    [SerializeField] private float _recoverStunHard = 1.7f;
    /// <summary>
    /// Added to the stun time to give the invincibility duration when _isInvinsibleOnDamage is set.
    /// </summary>
    [SerializeField] private float _takeDamageRecoverTime = 1f;
    private float _recoverTakeDamageSoft = 0.5f;
    private float _recoverTakeDamageNormal = 1.7f;
    private float _recoverTakeDamageHard = 1.7f;
    /// <summary>
    /// Handles to running coroutines, kept so that a new hit can stop the old one before starting a
    /// fresh one.
    /// </summary>
    private IEnumerator _stunRecoverCoroutine;
    private IEnumerator _takeDamageRecoverCoroutine;
    public bool CanTakeDamage { get => _canTakeDamage; set => _canTakeDamage = value; }
    public bool IsInvinsible { get => _isInvinsible; set => _isInvinsible = value; }
    public bool IsDead { get => _isDead; set { } }
    public bool IsStunned { get => _isStunned; set => _isStunned = value; }
    public float StunRecoverTime { get => _stunRecoverTime; set => _stunRecoverTime = value; }
    public float TakeDamageRecoverTime { get => _takeDamageRecoverTime; set => _takeDamageRecoverTime = value; }
    public Action<int, Vector3, float, float> OnDamageTaken { get => _onDamageTaken; set => _onDamageTaken = value; }
    public Action<int, Vector3, Vector3, float> OnDeath { get => _onDeath; set => _onDeath = value; }
    public Action<int> OnHealthRecovered { get => _onHealthRecovered; set => _onHealthRecovered = value; }
    public Action OnRecover { get => _onRecover; set => _onRecover = value; }

    [Header("Loot")]
    [SerializeField] private bool _dropsLoot = false;
    [SerializeField] private bool _randomize;
    [SerializeField] private bool _dropsLootOnDeath = false;
    [SerializeField] private LootBox _lootBox;
    /// <summary>
    /// Health threshold for randomized drops, chosen once in Start.
    /// </summary>
    int _lootIndex;

    [Header("UI")]
    [SerializeField] private bool _showInHUD;
    /// <summary>
    /// Measured in world units from the player to _hurtFXPoint; the bar also needs a height gap of
    /// at most 5.
    /// </summary>
    [SerializeField] private float _distanceToShow = 30;
    [SerializeField] private Sprite _icon;
    [SerializeField] private GameObject _topLeft;
    [SerializeField] private GameObject _healthBarPrefab;
    [SerializeField] private GameObject _healthPercentagePrefab;
    private GameObject _healthBarInstance;
    private GameObject _percentageTextInstance;
    private TextMeshProUGUI _healthPercentageUI;

    [Header("Effects")]
    [SerializeField] AudioSource _deathSound;
    [SerializeField] AudioSource _takeDamageSound;
    [SerializeField] GameObject _hurtEffect;
    [SerializeField] GameObject _damageEffect;
    /// <summary>
    /// Used both as the spawn point for hurt effects and as the reference point for the HUD
    /// distance checks.
    /// </summary>
    [SerializeField] Transform _hurtFXPoint;
    private IEnumerator _damageFXCoroutine;

    public bool _print;

    private void OnDestroy()
    {
        // Removes the handler added in Start so the Director no longer calls into this destroyed
        // component.
        Director.Singleton.Dir.played -= DisableStats;
    }

    void Start()
    {
        Director.Singleton.Dir.played += DisableStats;

        _currentHealth = _maxHealth;
        _livesRemaining = _maxLife;
        // The integer overload excludes the upper bound, so with _maxHealth 10 the threshold falls
        // between 1 and 8.
        _lootIndex = UnityEngine.Random.Range(1, _maxHealth - 1);

        if (_showInHUD)
        {
            if (_healthBarPrefab)
            {
                _healthBarInstance = Instantiate(_healthBarPrefab, _topLeft.transform);
            }

            if (_healthPercentagePrefab && _healthBarInstance)
            {
                // The percentage text is parented under the bar, so it hides and shows together
                // with it.
                _percentageTextInstance = Instantiate(_healthPercentagePrefab, _healthBarInstance.transform);
            }

            if (_healthBarInstance)
            {
                // The bar starts hidden; LateUpdateMe shows it when the player comes near.
                _healthBarInstance.SetActive(false);
            }

            if (_percentageTextInstance)
            {
                if (_percentageTextInstance.TryGetComponent<TextMeshProUGUI>(out TextMeshProUGUI txt))
                {
                    _healthPercentageUI = txt;
                }
            }
        }
    }

    public void LateUpdateMe()
    {
        if (_showInHUD && _healthBarInstance)
        {
            // Needs _hurtFXPoint and a player from GameManager whenever the bar exists.
            float distance = Vector3.Distance(GameManager.Singleton.Player.transform.position, _hurtFXPoint.transform.position);
            bool isClose = Mathf.Abs(GameManager.Singleton.Player.transform.position.y - _hurtFXPoint.transform.position.y) <= 5;
            bool isDead = GameManager.Singleton.Player.Health.IsDead;

            if (distance <= _distanceToShow && isClose && !_healthBarInstance.activeInHierarchy)
            {
                _healthBarInstance.SetActive(true);
            }

            // The player's death can only hide the bar; the show branch above does not check it.
            if ((distance > _distanceToShow || !isClose || isDead) && _healthBarInstance.activeInHierarchy)
            {
                _healthBarInstance.SetActive(false);
            }
        }

        // Example: 7 of 20 health gives 35, shown as "35.0%".
        float currentPercentage = ((float)_currentHealth / _maxHealth) * 100f;

        if (_showInHUD && _healthPercentageUI != null)
        {
            // Rewrites the text only when the shown value differs by more than 0.01, so an
            // unchanged percentage is not reassigned every frame; text that does not parse is
            // always replaced.
            if (float.TryParse(_healthPercentageUI.text.Replace("%", "").Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed))
            {
                if (Mathf.Abs(parsed - currentPercentage) > 0.01f)
                {
                    _healthPercentageUI.text = currentPercentage.ToString("F1") + "%";
                }
            }
            else
            {
                _healthPercentageUI.text = currentPercentage.ToString("F1") + "%";
            }
        }
    }

    /// <summary>
    /// Its signature matches the PlayableDirector played event it is subscribed to.
    /// </summary>
    private void DisableStats(PlayableDirector dir)
    {
        if (_healthBarInstance)
        {
            _healthBarInstance.SetActive(false);
        }
    }

    void OnValidate()
    {
        // The two loot modes exclude each other; when both are ticked, this check clears
        // _dropsLootOnDeath and leaves randomized drops in force.
        if (_randomize && _dropsLootOnDeath)
        {
            _dropsLootOnDeath = false;
        }

        if (_dropsLootOnDeath && _randomize)
        {
            _randomize = false;
        }
    }

    /// <summary>
    /// Adds nothing once health reaches _maxHealth; below that the amount is added up to
    /// _maxHealth, so 9 of 10 plus 5 gives 10.
    /// </summary>
    public void AddHealth(int amount)
    {
        if (_currentHealth <= _maxHealth - 1)
        {
            _currentHealth = Math.Min(_currentHealth + amount, _maxHealth);
        }
    }

    /// <summary>
    /// Waits effectDelay, then spawns the hurt effect and the hit effect as children of this object
    /// so they move with it. With TakeDamage's 0.25 and 1.25, a killing hit that has both effects
    /// set makes the object vanish after 0.25 + 0.25 + 1.25 = 1.75 seconds.
    /// </summary>
    IEnumerator DamageFXCoroutine(Vector3 contactPoint, float effectDelay, float disableDelay)
    {
        yield return new WaitForSeconds(effectDelay);

        if (_hurtEffect && _hurtFXPoint)
        {
            GameObject _hurtFX = ObjectPooler.Singleton.SpawnFromPool(_hurtEffect.name, _hurtFXPoint.position, Quaternion.LookRotation(Vector3.forward));
            _hurtFX.transform.parent = this.gameObject.transform;
        }

        if (_damageEffect)
        {
            GameObject _damageFX = ObjectPooler.Singleton.SpawnFromPool(_damageEffect.name, contactPoint, Quaternion.LookRotation(Vector3.forward));
            _damageFX.transform.parent = this.gameObject.transform;
        }

        // Checked only after the first wait; TakeDamage calls Die in the same frame it starts this
        // coroutine, so the killing hit already sees _isDead as true.
        if (_isDead)
        {
            if (_damageEffect && _hurtFXPoint)
            {
                yield return new WaitForSeconds(0.25f);
                GameObject _deadDamageFX = ObjectPooler.Singleton.SpawnFromPool(_damageEffect.name, _hurtFXPoint.position, Quaternion.LookRotation(Vector3.forward));
                _deadDamageFX.transform.parent = this.gameObject.transform;
            }

            yield return new WaitForSeconds(disableDelay);

            if (_hurtFXPoint)
            {
                ObjectPooler.Singleton.SpawnFromPool("Smoke Poof", _hurtFXPoint.position, Quaternion.LookRotation(Vector3.forward));
            }

            if (_disappearOnDeath)
            {
                // Deactivating the object also stops its running coroutines.
                this.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Does not check the lives left or deactivate the object; the death branch of
    /// DamageFXCoroutine handles the disappearance when a hit causes it.
    /// </summary>
    public void Die(Vector3 point, Vector3 direction, float power)
    {
        _livesRemaining--;
        _currentHealth = 0;

        if (_healthBarInstance)
        {
            _healthBarInstance.SetActive(false);
        }

        _isDead = true;

        _onDeath?.Invoke(_currentHealth, point, direction, power);

        if (_deathSound)
        {
            _deathSound.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        }

        if (_deathSound)
        {
            _deathSound.Play();
        }
    }

    /// <summary>
    /// There are three modes. On death it drops only when health is below 1. Randomized drops
    /// happen once health is at or below _lootIndex: with _lootIndex 4, a hit leaving 5 drops
    /// nothing and one leaving 4 drops. Otherwise it drops on every call that the loot box allows.
    /// </summary>
    public void DropLoot()
    {
        if (_dropsLootOnDeath)
        {
            if (_lootBox && _lootBox.CanDropLoot && _currentHealth < 1)
            {
                _lootBox.DropLoot();
                return;
            }
        }
        else if (_randomize)
        {
            if (_lootBox && _lootBox.CanDropLoot && _currentHealth <= _lootIndex)
            {
                _lootBox.DropLoot();
                return;
            }
        }
        else
        {
            if (_lootBox && _lootBox.CanDropLoot)
            {
                _lootBox.DropLoot();
            }
        }
    }

    /// <summary>
    /// Restores health and clears the state flags; lives, the object's active state and the HUD bar
    /// are left as they are.
    /// </summary>
    public void Revive()
    {
        _currentHealth = _maxHealth;
        _isDead = false;
        _isStunned = false;
        _canTakeDamage = true;
    }

    /// <summary>
    /// Adds up scaled frame times one frame at a time; while timeScale is 0 frames pass without
    /// adding, so the stun waits through a pause.
    /// </summary>
    public IEnumerator StunRecover(float waitTime)
    {
        float elapsedTime = 0f;

        while (elapsedTime < waitTime)
        {
            // Pause handling
            if (Time.timeScale == 0f)
            {
                // Wait until unpaused without increasing elapsedTime
                yield return null;
                continue;
            }

            // Use scaled time
            float dt = Time.deltaTime;
            // The delta is read before yielding and added after it, so each counted frame
            // contributes its own duration.
            yield return null;

            elapsedTime += dt;
        }

        // OnRecover fires only if nothing else, such as Revive or the IsStunned setter, has
        // already cleared the stun.
        if (_isStunned)
        {
            _isStunned = false;
            _onRecover?.Invoke();
        }
    }

    public IEnumerator TakeDamageRecover(float waitTime)
    {
        // This uses scaled time, and a waitTime of 0 still defers the reset past the current
        // frame, so further hits in the same frame are ignored.
        yield return new WaitForSeconds(waitTime);
       
        _canTakeDamage = true;
    }

    public void TakeDamage(int damage, Vector3 contactPoint, Vector3 direction, float power, float recoverTime)
    {
        if (_isInvinsible || _isDead) { return; }

        // Power bands: 5 or less is soft, above 5 and below 10 is normal, 10 or more is hard; so 5
        // gives soft, 7 normal and 12 hard.
        _stunRecoverTime = _recoverStunSoft;

        if(power > 5f && power < 10f)
        {
            _stunRecoverTime = _recoverStunNormal;
        }

        if(power >= 10f)
        {
            _stunRecoverTime = _recoverStunHard;
        }

        float _invinsibilityDuration = 0;

        if (_isInvinsibleOnDamage)
        {
            // Example with the inspector defaults: a hard hit gives 1.7 + 1 = 2.7 seconds; without
            // this flag the duration stays 0.
            _invinsibilityDuration = _stunRecoverTime + _takeDamageRecoverTime;
        }

        // Uses the health from before this hit, and it runs even while _canTakeDamage is false, so
        // blocked hits can still stun.
        if (!_isStunned && _currentHealth > 1)
        {
            _isStunned = true;

            if (_stunRecoverCoroutine != null)
            {
                StopCoroutine(_stunRecoverCoroutine);
            }

            _stunRecoverCoroutine = StunRecover(_stunRecoverTime);
            StartCoroutine(_stunRecoverCoroutine);
        }

        if (_canTakeDamage)
        {
            if (_takeDamageSound)
            {
                _takeDamageSound.pitch = UnityEngine.Random.Range(0.7f, 1.3f);
            }

            if (_takeDamageSound)
            {
                _takeDamageSound.Play();
            }

            _damageTaken = damage;
            Vector3 dir = direction;
            // Flattening the direction keeps the turn to yaw; the object then faces back toward
            // where the hit came from.
            dir.y = 0;

            if (direction != Vector3.zero && _rotateOnDamage)
            {
                transform.rotation = Quaternion.LookRotation(-dir);
            }

            // Health is not clamped here and can go below zero until Die sets it to 0.
            _currentHealth -= damage;

            _onDamageTaken?.Invoke(damage, direction, power, _invinsibilityDuration);

            Animator _animator = null;
            TryGetComponent(out _animator);

            if (_animator)
            {
                _animator.SetTrigger("Take Damage");
                _animator.SetBool("Is Damaged", true);
            }

            if(_takeDamageRecoverCoroutine != null)
            {
                StopCoroutine(_takeDamageRecoverCoroutine);
            }

            _takeDamageRecoverCoroutine = TakeDamageRecover(_invinsibilityDuration);
            // The coroutine runs up to its first yield at once, so the false set below is in place
            // before it sets the flag back to true.
            StartCoroutine(_takeDamageRecoverCoroutine);

            _damageFXCoroutine = DamageFXCoroutine(contactPoint, 0.25f, 1.25f);
            StartCoroutine(_damageFXCoroutine);

            if (_dropsLoot)
            {
                // Runs after the health loss and before Die, so the loot checks see the post-hit
                // health.
                DropLoot();
            }

            _canTakeDamage = false;

            // Objects with a _maxHealth of 0 or less never die from damage.
            if (_currentHealth <= 0 && !_isDead && _maxHealth > 0)
            {
                Die(contactPoint, direction, power);
            }
        }
    }
}
