/*
 * Visual side of a board cristal. It grows while highlighted and drives a movement Animator on its
 * first child for swaps and falls. It plays an explosion on a sprite Animator one level deeper,
 * then destroys itself. Start must run first because the other methods use the animators it
 * caches.
 */
using System.Collections;
using UnityEngine;
using Random = System.Random;

public class Cristal : MonoBehaviour
{
  /// <summary>
  /// Each parameter name is hashed once so the trigger and float calls below can pass an int
  /// instead of a string.
  /// </summary>
  private int _chuteHash = Animator.StringToHash("Chute");
  private int _dureeChuteHash = Animator.StringToHash("DureeChute");
  private int _exploHash = Animator.StringToHash("Explo");
  private int _gaucheHash = Animator.StringToHash("Gauche");
  private int _droiteHash = Animator.StringToHash("Droite");
  private int _hautHash = Animator.StringToHash("Haut");
  private int _basHash = Animator.StringToHash("Bas");
  public GameManager.TYPE Type;
  public Color exploColor = Color.black;
  public int X;
  public int Y;
  public int weight;
  public float power;
  public int isBlocked;
  public bool isUpgraded = false;
  public bool isDowngraded = false;
  public float kahinaGreenHealth = 0;
  public int? boracGreenFireDuration = null;
  public float conKhiGreenDamage = 0;
  public int? conKhiGreenDuration = null;

  private Vector3 _initialScale;
  private Animator _spriteAnimator;
  private Animator _movementAnimator;

  // Use this for initialization
  void Start()
  {
    // Highlight always scales from this saved value, so calling Highlight(true) twice still gives
    // 1.3 times, not 1.69 times.
    _initialScale = transform.localScale;
    _movementAnimator = transform.GetChild(0)?.GetComponent<Animator>();
    _spriteAnimator = transform.GetChild(0)?.GetChild(0)?.GetComponent<Animator>();
  }

  public void Highlight(bool highlighted)
  {
    if (highlighted)
    {
      transform.localScale = _initialScale * 1.3f;
    }
    else
    {
      transform.localScale = _initialScale;
    }
  }

  public void Up()
  {
    _movementAnimator.SetTrigger(_hautHash);
  }

  public void Right()
  {
    _movementAnimator.SetTrigger(_droiteHash);
  }

  public void Down()
  {
    _movementAnimator.SetTrigger(_basHash);
  }
  
  public void Left()
  {
    _movementAnimator.SetTrigger(_gaucheHash);
  }

  public IEnumerator FallFrom(int n)
  {
    _movementAnimator.SetFloat(_dureeChuteHash, n);
    _movementAnimator.SetTrigger(_chuteHash);
    yield return new WaitForSeconds(0.5f);
    ResetCristal();
  }

  public void ResetCristal()
  {
    // The child carries the animated offset, so the root moves to where the child ended up. Rebind
    // then returns the child to its rest pose, which leaves the cristal where it visibly landed.
    transform.position = transform.GetChild(0).position;
    _movementAnimator.Rebind();
  }

  public void CustomDestroy(float duration)
  {
    GetComponentInChildren<SpriteRenderer>().color = exploColor;
    _spriteAnimator.SetTrigger(_exploHash);
    SoundEffectsManager.Current().Play("cristal explo");
    // Destruction waits for duration so the explosion animation can play first.
    Destroy(gameObject, duration);
  }
}
