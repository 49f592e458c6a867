/*
 * Drives the car's weapons from one shared CurrentWeapon index. SwitchWeapon and the
 * CarWeaponSwitch event both lead to OnCarWeaponSwitchCalled, which maps that index onto the
 * aiming flags and crosshairs of five movement handlers. The parameterless LaunchWeapon fires
 * whichever WeaponLists entry the index points at. Fire and switch sounds play only when the
 * MUSIC_VOL preference holds the exact string False, and a missing key reads as an empty string,
 * so it plays nothing.
 */
using UnityEngine;

public class WeaponController : MonoBehaviour
{
    [Header("--- Audio Setting ---")]
    [SerializeField]
    AudioSource m_AudioSource;
    [SerializeField]
    AudioClip fireSound;
    [SerializeField]
    AudioClip switchSound;

    public GameObject[] WeaponLists;
    public WeaponMovementHandler[] weaponMovementHandlers;
    public int CurrentWeapon;

    private void OnEnable()
    {
        EventsManager.CarWeaponSwitch += OnCarWeaponSwitchCalled;
    }

    private void OnDisable()
    {
        // Unsubscribing stops the static event from calling into a disabled or destroyed
        // controller.
        EventsManager.CarWeaponSwitch -= OnCarWeaponSwitchCalled;
    }

    void Awake()
    {
        // Replaces any source assigned in the Inspector with the one on this object.
        m_AudioSource = GetComponent<AudioSource>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Applies the aiming layout for the starting index before any switch happens.
        OnCarWeaponSwitchCalled();
    }

    public void LaunchWeapon(int index)
    {
        // The index is stored even when it is out of range, so later parameterless launches and
        // switches start from it.
        CurrentWeapon = index;
        if (CurrentWeapon < WeaponLists.Length && WeaponLists[index] != null)
        {
            WeaponLists[index].GetComponent<WeaponLauncher>().Shoot();
        }
    }

    public void LaunchWeapon()
    {
        if (CurrentWeapon < WeaponLists.Length && WeaponLists[CurrentWeapon] != null)
        {
            WeaponLists[CurrentWeapon].GetComponent<BulletLuncher>().OnShoot();
            if (PlayerPrefs.GetString("MUSIC_VOL") == "False")
            {
                m_AudioSource.PlayOneShot(fireSound);
            }
            Debug.Log("Shoot...");
        }
    }

    public void OnFire()
    {
    }

    public void SwitchWeapon()
    {
        CurrentWeapon++;

        // Wraps around: with three weapons the index goes 0, 1, 2 and then back to 0.
        if (CurrentWeapon >= WeaponLists.Length)
        {
            CurrentWeapon = 0;
        }

        if (PlayerPrefs.GetString("MUSIC_VOL") == "False")
        {
            m_AudioSource.PlayOneShot(switchSound);
        }

        OnCarWeaponSwitchCalled();
    }

    private void OnCarWeaponSwitchCalled()
    {
        // Index 0 aims handlers 0 and 1, index 1 aims handler 2, and index 2 aims handlers 3 and
        // 4. Any other index leaves the previous aiming as it was.
        switch (CurrentWeapon)
        {
            case 0:
                OnEnableAiming(true, true, false, false, false);
                break;
            case 1:
                OnEnableAiming(false, false, true, false, false);
                break;
            case 2:
                OnEnableAiming(false, false, false, true, true);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Needs at least five entries in weaponMovementHandlers, and a crosshair is toggled only when
    /// one is assigned.
    /// </summary>
    private void OnEnableAiming(bool weaponA, bool weaponB, bool weaponC, bool weaponD, bool weaponE)
    {
        weaponMovementHandlers[0].IsAiming = weaponA;
        weaponMovementHandlers[1].IsAiming = weaponB;
        weaponMovementHandlers[2].IsAiming = weaponC;
        weaponMovementHandlers[3].IsAiming = weaponD;
        weaponMovementHandlers[4].IsAiming = weaponE;
        if (weaponMovementHandlers[0].currentCrosshair)
        {
            weaponMovementHandlers[0].currentCrosshair.enabled = weaponA;
        }
        if (weaponMovementHandlers[1].currentCrosshair)
        {
            weaponMovementHandlers[1].currentCrosshair.enabled = weaponB;
        }
        if (weaponMovementHandlers[2].currentCrosshair)
        {
            weaponMovementHandlers[2].currentCrosshair.enabled = weaponC;
        }
        if (weaponMovementHandlers[3].currentCrosshair)
        {
            weaponMovementHandlers[3].currentCrosshair.enabled = weaponD;
        }
        if (weaponMovementHandlers[4].currentCrosshair)
        {
            weaponMovementHandlers[4].currentCrosshair.enabled = weaponE;
        }
    }


}
