/*
 * Drives a bar display from a health fraction. Each call compares the new value with the previous
 * one across three bands (above 0.72, above one third, the rest) and toggles indicator objects and
 * recolors the bar only when the band changes. It then slides the fill along a two-segment path. A
 * negative value greys the bar and stops all later updates. Start must run first to set the band
 * limits.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthContainer : MonoBehaviour
{
  public GameObject MidIndicator;

  public GameObject FullIndicator;

  public GameObject NormalStateObject;

  public Transform FillTransform;

  public SpriteRenderer BarRenderer;

  public float FirstThreshold;

  public float SecondThreshold;

  public float ThirdThreshold;

  public float FourthThreshold;

  private float lastHealth;

  private float lowThreshold;

  private float highThreshold;

  private Vector3 targetPosition;

  public Color EmptyColor;

  public Color WarningColor;

  public Color FullColor;

  public Vector3 EndPosition;

  public Vector3 MidPosition;

  public Vector3 StartPosition;

  private bool failed;

  private void Start()
  {
    lowThreshold = 0.33333334f;
    highThreshold = 0.72f;
    targetPosition = FillTransform.position;
    MidIndicator.SetActive(false);
    NormalStateObject.SetActive(false);
  }

  public void ApplyHealthWithFailState(float health)
  {
    // Nothing in this class clears the failed state, so it is permanent.
    if (failed)
    {
      return;
    }
    if (health < 0f)
    {
      failed = true;
      BarRenderer.color = new Color(0.15f, 0.15f, 0.15f, 1f);
      return;
    }
    // An unchanged value also skips repositioning.
    if (health == lastHealth)
    {
      return;
    }
    if (health > highThreshold)
    {
      if (lastHealth <= highThreshold)
      {
        NormalStateObject.SetActive(true);
        FullIndicator.SetActive(false);
        BarRenderer.color = EmptyColor;
      }
    }
    else if (health > lowThreshold)
    {
      if (lastHealth > highThreshold)
      {
        NormalStateObject.SetActive(false);
        FullIndicator.SetActive(true);
        BarRenderer.color = WarningColor;
      }
      else if (lastHealth <= lowThreshold)
      {
        FullIndicator.SetActive(true);
        MidIndicator.SetActive(false);
        BarRenderer.color = WarningColor;
      }
    }
    else if (lastHealth > lowThreshold)
    {
      FullIndicator.SetActive(false);
      MidIndicator.SetActive(true);
      BarRenderer.color = FullColor;
    }
    // 0.75 gives t = 0.5, halfway from MidPosition to EndPosition. 0.25 gives t = 0.5 between
    // StartPosition and MidPosition.
    if (health >= 0.5f)
    {
      targetPosition = Vector3.Lerp(MidPosition, EndPosition, (health - 0.5f) * 2f);
    }
    else
    {
      targetPosition = Vector3.Lerp(StartPosition, MidPosition, health * 2f);
    }
    lastHealth = health;
    FillTransform.localPosition = targetPosition;
  }
}
