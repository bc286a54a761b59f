/*
 * Simulates the submarine by keeping it still and translating the world object opposite to its
 * motion. A water-fill value from 0 to 1 sets the vertical speed, which of the ballast or leak
 * water visuals is shown, and where it sits. Velocity also drives the particles and a direction
 * indicator. Whichever side holds IsControllingSub syncs fill and velocity every 0.05 s: the
 * server by RPC to clients, a client-only instance by command to the server. Depth and pressure
 * come from the sub's height below the ocean surface.
 */
using Mirror;
using UnityEngine;


public class SubmarineScript : NetworkBehaviour
{
    public GameObject OceanSurfaceObject;
    public GameObject AllThatsNotTheSubObject;
    public float OceanStartPosY;
    [SerializeField]
    float Depth;
    
    [SerializeField]
    Vector3 Velocity;

    /// <summary>
    /// Sea-level pressure, used both as the base and as the 1 atm divisor.
    /// </summary>
    float StartingAtmosphericPressureKpa = 101.325f;

    public float SubmarinePressureKpa;
    [SerializeField]
    float SubmarinePressureAtm;


    [SerializeField]
    public bool IsControllingSub = true;

    [Header("SubmarineWaterParameters")]
    [SerializeField]
    [Range(0.0f, 1.0f)]
    float SubmarineWaterFilled = 0.25f;
    public GameObject CubeCenter;
    public GameObject CubeVelocityIndicator;
    public GameObject BallastWaterObject;
    public GameObject BallastWaterStartPosObject;
    public GameObject BallastWaterEndPosObject;
    public GameObject LeakWaterObject;
    public GameObject LeakWaterStartPosObject;
    public GameObject LeakWaterEndPosObject;

    [Header("WaterParticles")]
    public GameObject[] WaterParticlesObjects;


    [ClientRpc]
    public void RpcGiveClientsTheAttributes(float subwaterfilled, Vector3 Vel)
    {
        SubmarineWaterFilled = subwaterfilled;
        Velocity = Vel;
    }

    [Command(requiresAuthority = false)]
    public void CmdGiveServerTheAttributes(float subwaterfilled, Vector3 Vel)
    {
        // Any client can call this, so non-finite values are dropped whole and the fill is clamped
        // to 0..1 before it is stored.
        if (!IsFiniteValue(subwaterfilled) || !IsFiniteValue(Vel.x) || !IsFiniteValue(Vel.y) || !IsFiniteValue(Vel.z))
        {
            return;
        }
        SubmarineWaterFilled = Mathf.Clamp01(subwaterfilled);
        Velocity = Vel;
    }

    private static bool IsFiniteValue(float value)
    {
        return !float.IsNaN(value) && !float.IsInfinity(value);
    }

    /// <summary>
    /// Countdown reset to 0.05 after each send, which gives about 20 syncs per second.
    /// </summary>
    float NetworkUpdateTimer = 0.05f;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    void SubControls()
    {
        if (Input.GetKey(KeyCode.W))
        {
            // Holding a key changes speed by 1 unit per second for each second held, so the sub
            // keeps coasting after release.
            Velocity.x += Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.S))
        {
            Velocity.x -= Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.A))
        {
            Velocity.z += Time.deltaTime;

        }
        if (Input.GetKey(KeyCode.D))
        {
            Velocity.z -= Time.deltaTime;
        }

        if (Input.GetKey(KeyCode.X))
        {
            Velocity = new Vector3(0, 0, 0);
            SubmarineWaterFilled = 0.25f;
        }

        // Shift floods and Space drains at 1 per second. Update clamps the result on the next
        // frame.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            SubmarineWaterFilled += Time.deltaTime;
        }
        if (Input.GetKey(KeyCode.Space))
        {
            SubmarineWaterFilled -= Time.deltaTime;
        }
    }

    // Update is called once per frame
    void Update()
    {
        NetworkUpdateTimer -= Time.deltaTime;
        if (NetworkUpdateTimer <= 0)
        {
            NetworkUpdateTimer = 0.05f;
            if (IsControllingSub)
            {
                if (isServer)
                {
                    RpcGiveClientsTheAttributes(SubmarineWaterFilled, Velocity);
                }
                if (isClientOnly)
                {
                    CmdGiveServerTheAttributes(SubmarineWaterFilled, Velocity);
                }
            }
        }

        if(SubmarineWaterFilled <=0)
        {
            SubmarineWaterFilled = 0;
        }
        if (SubmarineWaterFilled >= 1)
        {
            SubmarineWaterFilled = 1;
        }


        // The indicator is offset from the center opposite to the velocity.
        CubeVelocityIndicator.transform.position = CubeCenter.transform.position - Velocity;

        // The first half of the fill range drives the ballast marker (t = fill × 2) and the second
        // half drives the leak marker (t = fill × 2 − 1). Lerp clamps t, so at fill 0.75 the
        // ballast sits at its end point, hidden, while the leak sits halfway.
        BallastWaterObject.transform.position = Vector3.Lerp(BallastWaterStartPosObject.transform.position, BallastWaterEndPosObject.transform.position, SubmarineWaterFilled * 2f);
        LeakWaterObject.transform.position = Vector3.Lerp(LeakWaterStartPosObject.transform.position, LeakWaterEndPosObject.transform.position, SubmarineWaterFilled * 2f - 1f);

        if (SubmarineWaterFilled < 0.5f)
        {
            LeakWaterObject.SetActive(false);
            BallastWaterObject.SetActive(true);
        }

        if (SubmarineWaterFilled >= 0.5f)
        {
            LeakWaterObject.SetActive(true);
            BallastWaterObject.SetActive(false);
        }

        // Fill 0.25 is neutral. Fill 1 gives 18.75 and fill 0 gives −6.25. The world moves by this
        // amount along its own axes, so positive y lifts the world and the sub appears to sink.
        Velocity.y = (SubmarineWaterFilled - 0.25f) * 25;
        Vector3 Vel = new Vector3(Velocity.x * Time.deltaTime, Velocity.y * Time.deltaTime, Velocity.z * Time.deltaTime);
        AllThatsNotTheSubObject.transform.Translate(Vel);
        int i = 0;
        for (i=0; i<WaterParticlesObjects.Length; i++)
        {
            // The module is a handle onto the particle system, so setting its fields changes the
            // system without assigning it back.
            var velocityOverLifetimeModule = WaterParticlesObjects[i].GetComponent<ParticleSystem>().velocityOverLifetime;
            velocityOverLifetimeModule.x = Velocity.x;
            velocityOverLifetimeModule.y = -Velocity.z;
            velocityOverLifetimeModule.z = 1 + Velocity.y;
        }

        OceanStartPosY = OceanSurfaceObject.GetComponent<Transform>().position.y;
        // Depth is the surface height minus the sub's height, and it is floored at 0 above the
        // surface.
        Depth = OceanStartPosY + -transform.position.y;
        if (Depth < 0) Depth = 0;
        // Pressure rises by about 10 kPa per unit of depth. For example, depth 10 gives 201.325
        // kPa, about 1.99 atm.
        SubmarinePressureKpa = StartingAtmosphericPressureKpa + Depth * 9.999997f;
        SubmarinePressureAtm = SubmarinePressureKpa / StartingAtmosphericPressureKpa;

        // The toggle runs after the network send, so a change in control affects syncing from the
        // next tick.
        if (Input.GetKeyDown(KeyCode.G))
        {
            IsControllingSub = !IsControllingSub;
        }
        if (IsControllingSub)
        {
            SubControls();
        }
    }
}
