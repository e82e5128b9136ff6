/*
 * Runs a timed beam attack between pillars and keeps a set of torches in step with it. Start
 * builds the torch sequence targets and a symmetric 5 by 5 table of beams keyed by the pillar pair
 * each beam joins, then fades the entrance floor out. Nothing fires until StartPattern is called.
 * After that, Update counts down beamInterval, fires the current pattern, and picks a new random
 * one, and StopPattern ends the loop and resets the torches. A pattern is a list of pillar
 * numbers: each neighbouring pair selects a beam, and each entry minus one selects a torch.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class Boss_Moth_PillarsManager : MonoBehaviour
{
    [System.Serializable]
    public class PillarPattern
    {
        public int[] pattern;

        public PillarPattern(int[] pattern)
        {
            this.pattern = pattern;
        }
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null when no manager exists.
    /// </summary>
    public static Boss_Moth_PillarsManager I;
    public AudioClip beamSnd;
    public float beamInterval;
    public tk2dSprite entranceFloorSprite;

    public ActivateableElemental[] torches;
    public BookSequenceTarget[] torchesSeq;
    public Boss_Moth_Pillar[] pillars;
    /// <summary>
    /// Both orders of a pillar pair point to the same beam, so a pattern may list its pillars in
    /// either direction; pillar numbers must be 0 to 4.
    /// </summary>
    Boss_Moth_Beam[,] beams;
    public PillarPattern[] pillarPatterns;
    public ParticleSystem windParticles;

    /// <summary>
    /// -1 means no pattern is running; otherwise it indexes pillarPatterns.
    /// </summary>
    int currentPattern;
    float beamTimer;

    void Awake()
    {
        I = this;
    }

    void Start()
    {
        var allBeams = FindObjectsOfType<Boss_Moth_Beam>();

        torchesSeq = new BookSequenceTarget[torches.Length];
        for (int i = 0; i < torches.Length; i++)
            torchesSeq[i] = torches[i].GetComponent<BookSequenceTarget>();

        beams = new Boss_Moth_Beam[5, 5];
        foreach (var beam in allBeams)
        {
            // For example, a beam with pillarA 1 and pillarB 3 is stored at [1,3] and at [3,1].
            beams[beam.pillarA, beam.pillarB] = beam;
            beams[beam.pillarB, beam.pillarA] = beam;
        }

        // Keeps Update idle until StartPattern is called.
        currentPattern = -1;

        entranceFloorSprite.DOFade(0, 2).SetDelay(0.5f).SetEase(Ease.Linear);
    }

    void Update()
    {
        if (currentPattern >= 0)
        {
            beamTimer -= Time.deltaTime;
            if (beamTimer < 0)
            {
                FirePattern();
                // Restarting here resets the timer and draws the next pattern, which keeps the
                // loop going; the random draw can repeat the same pattern.
                StartPattern();
            }
        }
    }

    public void StartPattern()
    {
        beamTimer = beamInterval;
        currentPattern = Random.Range(0, pillarPatterns.Length);
    }

    void FirePattern()
    {
        var pattern = pillarPatterns[currentPattern].pattern;
        GM.S.PlayEffectOnce(beamSnd);
        foreach (var pillar in pillars)
            pillar.Attack();

        // Starting at 1 joins each entry to the one before it, so pattern {1,3,2} fires beams
        // [1,3] and [3,2].
        for (int i = 1; i < pattern.Length; i++)
        {
            int a = pattern[i - 1];
            int b = pattern[i];
            beams[a, b].Attack();
        }

        // Torches are indexed by entry minus one. With {1,3,2}, torch 0 gets sequence value 0,
        // torch 2 gets 1, and torch 1 gets 2.
        for (int i = 0; i < pattern.Length; i++)
            torchesSeq[pattern[i] - 1].seq = (BookSequence)i;
    }

    public void StopPattern()
    {
        currentPattern = -1;
        for (int i = 0; i < torches.Length; i++)
            torches[i].Activate(false, false);

        for (int i = 0; i < torchesSeq.Length; i++)
            torchesSeq[i].seq = BookSequence.First;
    }

    void OnDestroy()
    {
        I = null;
    }
}
