/*
 * Drives the player's wand casting and the right-button drain every frame. Update aims a ray
 * through the centre of the main camera's view and passes the active wand to CheckCastInput. It
 * also runs the drain: on press it collects the hit mesh's materials that have a _Grayscale
 * property, while held it lerps them toward 1 and stretches the drainer line to the hit point, and
 * on release it resets. Casting picks a prefab from the wand type, then spawns projectiles
 * directly, through coroutines or through the AnimCast animation event, taking mana from
 * playerBase.wandMana. The shared ray, dir and spellPrefab fields carry aim and prefab choice
 * between these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagicPowers : MonoBehaviour
{
    /// <summary>
    /// The AutoCast and ChargeCast loops poll these two flags, and releasing Fire1 clears them,
    /// which ends those loops.
    /// </summary>
    [HideInInspector]
    public bool autoFire;
    [HideInInspector]
    public bool charging;

    #region Variables
    //GAME OBJECTS
    PlayerBase playerBase;
    /// <summary>
    /// ChooseSpellPrefab sets this, Awake starts it at orb, and AnimCast fires whatever prefab it
    /// holds.
    /// </summary>
    GameObject spellPrefab;
    public GameObject orb;
    public GameObject beam;
    public GameObject scatter;
    public GameObject burst;
    public LineRenderer drainer;
    public Transform spawnPoint;
    public GameObject wall;
    public GameObject activeWand;
    public Transform magicSpawn;
    public Transform rightHand;
    public Transform leftHand;

    //GENERAL
    public float spellTravelSpeed = 20f;
    Ray ray;
    RaycastHit hit;
    Vector3 dir;
    Animator pAnim;
    float gScale;
    /// <summary>
    /// Serves as the lerp fraction while draining and grows by 0.5 per second. Release resets it to
    /// 0, so only the first drain starts from the inspector value.
    /// </summary>
    public float drainSpeed = .5f;
    bool canDrain;
    bool draining = false;
    public List<Material> drainMats;
    #endregion

    private void Awake()
    {
        // Starts the list empty so that a list filled in the inspector is not drained on the first
        // press.
        drainMats.Clear();
        canDrain = false;
        pAnim = GetComponent<Animator>();

        if (!playerBase)
        {
            playerBase = GetComponent<PlayerBase>();
        }
        if (!spellPrefab)
        {
            spellPrefab = orb;
        }
        drainer.SetPosition(0, leftHand.transform.position);
    }

    void Update()
    {
        // Point 0 of the line follows the left hand every frame. While not draining, point 1 sits
        // on the same spot, so the line has zero length.
        drainer.SetPosition(0, leftHand.transform.position);
        if (!draining)
        {
            drainer.SetPosition(1, leftHand.transform.position);
        }
        // Viewport (0.5, 0.5) is the screen centre, so every cast and drain aims at the middle of
        // the view.
        ray = Camera.main.ViewportPointToRay(new Vector3(.5f, .5f, 0));

        // Get Current Wand Spell type, Check inputs
        if (activeWand)
        {
            CheckCastInput(activeWand.GetComponent<WandScript>().wand);
        }

        #region DRAIN
        if (Input.GetButtonDown("Fire2"))
        {
            // Animator layer 2 goes to full weight for the drain pose, and DrainBeGone fades it
            // back out.
            pAnim.SetLayerWeight(2, 1);
            pAnim.SetTrigger("RightClick");
            pAnim.SetBool("Drain", true);

            if (Physics.Raycast(ray, out hit))
            {
                dir = (hit.point - spawnPoint.position).normalized;
                if (hit.collider != null)
                {
                    draining = true;

                    // Every material must expose _Grayscale. The first one without it clears the
                    // list and stops the loop, so a mesh with mixed materials is not drained at
                    // all.
                    if (hit.collider.gameObject.GetComponent<MeshRenderer>())
                    {
                        for (int i = 0; i < hit.collider.gameObject.GetComponent<MeshRenderer>().materials.Length; i++)
                        {
                            if (hit.collider.gameObject.GetComponent<MeshRenderer>().materials[i].HasProperty("_Grayscale"))
                            {
                                drainMats.Add(hit.collider.gameObject.GetComponent<MeshRenderer>().materials[i]);
                            }
                            else
                            {
                                drainMats.Clear();
                                break;
                            }
                        }
                    }
                    if (drainMats.Count != 0)
                    {
                        // The first material's current value is the lerp start for all of the
                        // collected materials.
                        gScale = drainMats[0].GetFloat("_Grayscale");
                        canDrain = true;
                    }
                }
            }
        }
        if (Input.GetButton("Fire2"))
        {
            if (Physics.Raycast(ray, out hit))
            {
                dir = (hit.point - spawnPoint.position).normalized;
                if (hit.collider != null)
                {
                    // Point 1 of the line tracks the hit point each frame while the button is
                    // held, even when the target had no drainable materials.
                    drainer.SetPosition(1, hit.point);
                }
            }
            if (canDrain)
            {
                // Mathf.Lerp clamps its fraction at 1. Starting from 0, the grayscale reaches 1
                // after two seconds of holding, at 0.5 per second.
                drainSpeed += .5f * Time.deltaTime;
                for (int i = 0; i < drainMats.Count; i++)
                {
                    drainMats[i].SetFloat("_Grayscale", Mathf.Lerp(gScale, 1, drainSpeed));
                }
            }
        }

        if (Input.GetButtonUp("Fire2"))
        {
            canDrain = false;
            draining = false;
            pAnim.SetBool("Drain", false);
            drainMats.Clear();
            drainSpeed = 0;
        }
        #endregion
    }

    /// <summary>
    /// A cast can start only while mana is positive. Auto and Charged wands start a coroutine
    /// guarded by their flag, so a second press while one is running does nothing. Other subtypes
    /// cast once per press, and releasing Fire1 clears the flag that keeps a loop running.
    /// </summary>
    void CheckCastInput(Wand wand)
    {
        if (Input.GetButtonDown("Fire1") && playerBase.wandMana > 0)
        {
            if (wand.subType == WandSubType.Auto)
            {
                if (!autoFire)
                {
                    autoFire = true;
                    pAnim.SetTrigger("LeftClick");
                    pAnim.SetBool("Auto", true);
                    StartCoroutine(AutoCast(wand));
                }
            }
            else if (wand.subType == WandSubType.Charged)
            {
                if (!charging)
                {
                    charging = true;
                    // Charged wands choose their prefab here because the charge path never goes
                    // through CastSpell.
                    ChooseSpellPrefab(wand);
                    pAnim.SetTrigger("LeftClick");
                    pAnim.SetBool("Charged", true);
                    StartCoroutine(ChargeCast(wand));
                }
            }
            else
            {
                CastSpell(wand);
            } 
        }
        if (Input.GetButtonUp("Fire1"))
        {
            if (wand.subType == WandSubType.Auto)
            {
                pAnim.SetBool("Auto", false);
                autoFire = false;
            }
            else if (wand.subType == WandSubType.Charged)
            {
                pAnim.SetBool("Charged", false);
                charging = false;
            }
        }
    }

    /// <summary>
    /// Called from an animation event, so the projectile spawns at the matching frame of the cast
    /// animation. It fires the spellPrefab chosen for the wand's type.
    /// </summary>
    public void AnimCast()
    {
        // Aims along the current centre-screen ray. The rotation turns the prefab's own forward
        // onto that direction. Each shot costs 2 mana, and the projectile is destroyed after 2
        // seconds.
        dir = ray.direction;
        Quaternion sRot = Quaternion.FromToRotation(spellPrefab.transform.forward, dir);
        GameObject magic = Instantiate(spellPrefab, spawnPoint.position, sRot);
        magic.GetComponent<Rigidbody>().velocity = dir * spellTravelSpeed;
        playerBase.wandMana -= 2;
        StartCoroutine(DestroyProjectile(magic));
    }

    public void StopDrain()
    {
        StartCoroutine(DrainBeGone());
    }

    IEnumerator DrainBeGone()
    {
        // Fades layer 2 from weight 1 to 0 in about a third of a second, because time advances at
        // three times real time.
        float time = 0;
        float wt = 1f;
        while (time < 1)
        {
            time += Time.deltaTime * 3;
            wt = Mathf.Lerp(1, 0, time);
            pAnim.SetLayerWeight(2, wt);
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// A type not listed here leaves the previous prefab in place.
    /// </summary>
    void ChooseSpellPrefab(Wand wand)
    {
        switch (wand.type)
        {
            case WandType.Beam:
                spellPrefab = beam;
                break;
            case WandType.Scatter:
                spellPrefab = scatter;
                break;
            case WandType.Orb:
                spellPrefab = orb;
                break;
            case WandType.Burst:
                spellPrefab = burst;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Scatter spawns all its pellets at once and Burst spawns over a coroutine. Any other type
    /// only triggers the cast animation, and its AnimCast event spawns the projectile.
    /// </summary>
    void CastSpell(Wand wand)
    {
        ChooseSpellPrefab(wand);
        if (wand.type == WandType.Scatter)
        {
            for (int i = 0; i < 15; i++)
            {
                dir = ray.direction;
                Quaternion sRot = Quaternion.FromToRotation(spellPrefab.transform.forward, dir);
                // Adds up to 0.05 to the raw x and y quaternion components to tilt each pellet
                // slightly. The velocity then follows the pellet's own forward, so the spread
                // shows. All 15 pellets together cost 2 mana.
                sRot.x += Random.Range(-.05f, .05f);
                sRot.y += Random.Range(-.05f, .05f);

                GameObject magic = Instantiate(spellPrefab, spawnPoint.position, sRot);
                magic.GetComponent<Rigidbody>().velocity = magic.transform.forward * spellTravelSpeed;
                StartCoroutine(DestroyProjectile(magic));
            }
            playerBase.wandMana -= 2;
        }
        else if (wand.type == WandType.Burst)
        {
            StartCoroutine(BurstCast());
        }
        else
        {
            StartCoroutine(NormalCast());
        }
    }

    IEnumerator BurstCast()
    {
        // Fires three shots 0.025 s apart at 1 mana each. The ray is read again for each shot, so
        // the burst follows the camera if it turns in between.
        for (int i = 0; i < 3; i++)
        {
            dir = ray.direction;
            Quaternion sRot = Quaternion.FromToRotation(spellPrefab.transform.forward, dir);
            GameObject magic = Instantiate(spellPrefab, spawnPoint.position, sRot);
            magic.GetComponent<Rigidbody>().velocity = dir * spellTravelSpeed;
            playerBase.wandMana -= 1;

            StartCoroutine(DestroyProjectile(magic));

            yield return new WaitForSeconds(.025f);
        }
    }

    IEnumerator NormalCast()
    {
        pAnim.SetTrigger("LeftClick");
        yield return null;
    }

    IEnumerator AutoCast(Wand wand)
    {
        // Casts every 0.25 s until the button is released or mana is no longer positive, checked
        // before each shot.
        while(autoFire && playerBase.wandMana > 0)
        {
            CastSpell(wand);
            yield return new WaitForSeconds(.25f);
        }

        yield return null;
    }

    IEnumerator ChargeCast(Wand wand)
    {
        float increment = 0;
        while(charging)
        {
            // Each tick of at least 0.01 s drains 0.1 mana. Every 10 ticks raise wand.damage by
            // one until it reaches maxDamage, so damage rises by at most about 10 per second.
            yield return new WaitForSeconds(.01f);

            playerBase.wandMana -= .1f;
            increment += 1;
            if(increment == 10)
            {
                if(wand.damage < wand.maxDamage)
                {
                    wand.damage += 1;
                    increment = 0;
                }
            }
        }

        yield return null;
    }

    void CreateBlock()
    {
        dir = ray.direction;
    }

    /// <summary>
    /// Gives each spawned projectile a fixed two-second lifetime.
    /// </summary>
    IEnumerator DestroyProjectile(GameObject magic)
    {
        yield return new WaitForSeconds(2);
        Destroy(magic);
    }
}
