/*
 * Register runs once and makes the shared prefabs: guitar, GHL and drums notes, the drums lane and
 * the two sustains. It keeps the note and lane prefabs in static fields. Add then builds a whole
 * highway onto each player prefab, choosing the renderer, neck and striker types and a lane count
 * from the player's type, while Neck, Meters, Effects and Particles lay out the children.
 * Positions come from LaneX and HitOffset, so notes, frets, beat lines and the hit window share
 * one geometry.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using static Parts;

// A player's highway on its prefab: the note renderer with its note, sustain and lane prefabs, the beat lines, the track
// fade with its materials and the brutal fader, the visible hit window, the neck with its strikers, flames and
// particles, the combo and rock meters, and the drum sidebars. Sprites are blank placeholders named after their fields.
public static class Highway
{
    /// <summary>
    /// HitOffset is the one depth used by the renderer's hit offset, the beat lines' scroll offset,
    /// the hit window and each fret's z, so changing it moves them all together. LaneSpacing is the
    /// x distance between neighbouring lanes.
    /// </summary>
    public const float HitOffset = 0.25f, FirstLaneX = -1f, LaneSpacing = 0.5f;

    /// <summary>
    /// These are null until Register runs, and Add reads them, so every Add call must come after
    /// Register.
    /// </summary>
    private static GameObject guitarNote, ghlNote, drumsNote, lane;

    public static void Register()
    {
        guitarNote = NotePrefab<NoteContainer>("Note", "Head", "Body", "Anim", "Open_HOPO");
        ghlNote = NotePrefab<GHLNoteContainer>("GHL Note", "Body", "Body2", "Overlay", "HOPO", "SP_Rim", "SP_Bolt");
        drumsNote = NotePrefab<DrumsNoteContainer>("Drums Note", "Head", "Body", "Anim", "Overlay");
        drumsNote.GetComponent<DrumsNoteContainer>().NoteSortingGroup = drumsNote.AddComponent<SortingGroup>();
        // There is one lane prefab with a single Sprite child, and drums renderers use it as both
        // the lane model and the activation model.
        lane = Engine.Prefab("Lane");
        Child<SpriteRenderer>(lane, "Sprite");
        // The two sustain prefabs are not kept in fields. They are only stored as resources under
        // the Notes path, each with Body and Cap renderers.
        foreach (string name in new[] { "Sustain", "Open_Sustain" })
        {
            GameObject sustain = Engine.Prefab(name);
            Child<SpriteRenderer>(sustain, "Body");
            Child<SpriteRenderer>(sustain, "Cap");
            Engine.RegisterResource("Prefabs/Gameplay/Notes/" + name, sustain);
        }
    }

    // The components in the order they start: the renderer and the beat lines register with the track fade before it
    // sends its first window.
    public static void Add(GameObject prefab, BasePlayer player)
    {
        BaseNoteRenderer renderer = player is DrumsPlayer ? prefab.AddComponent<DrumsNoteRenderer>()
            : player is GHLPlayer ? prefab.AddComponent<GHLNoteRenderer>() : prefab.AddComponent<GuitarNoteRenderer>();
        // Lane counts by player type are 4 drum pads, 3 GHL columns and 5 frets for anything else,
        // the same count Neck uses for its strikers.
        int lanes = player is DrumsPlayer ? 4 : player is GHLPlayer ? 3 : 5;
        Set(renderer, "basePlayer", player);
        Set(renderer, "laneCount", (float)lanes);
        // This is the leftmost lane's x: LaneX(0, 5) = (0 - 2) * 0.5 = -1 for guitar, and LaneX(0,
        // 4) = -0.75 for drums.
        Set(renderer, "firstNoteXPos", LaneX(0, lanes));
        renderer.notePrefab = player is DrumsPlayer ? drumsNote : player is GHLPlayer ? ghlNote : guitarNote;
        renderer.hitOffset = HitOffset;
        // The visible stretch runs from -1 to 10, the same near and far values the track fade gets
        // below.
        renderer.trackStartTime = -1f;
        renderer.trackEndTime = 10f;
        renderer.noteWidth = renderer.noteHeight = 1f;
        // Blanks runs after the prefab fields are set. It replaces only Sprite and Sprite[]
        // fields, so the note prefab and the other references stay as set.
        Blanks(renderer);
        if (renderer is DrumsNoteRenderer)
        {
            Set(renderer, "laneModel", lane);
            Set(renderer, "activationModel", lane);
        }
        prefab.AddComponent<BeatRenderer>().ScrollOffset = HitOffset;
        TrackFadeManager fade = prefab.AddComponent<TrackFadeManager>();
        fade.near = -1f;
        fade.far = 10f;
        // One material instance is shared. The fade's supported materials list holds it and the
        // highway sprite draws with it, so whatever the fade does to that material shows on the
        // track.
        Material highway = new Material();
        Set(prefab.AddComponent<TrackFadeMaterials>(), "supportedMaterials", new[] { highway });
        SpriteRenderer track = Child<SpriteRenderer>(prefab, "Highway");
        track.sharedMaterial = highway;
        track.tag = "NoteLayerFadeable";
        BrutalFader fader = prefab.AddComponent<BrutalFader>();
        fader.trackFader = fade;
        fader.basePlayer = player;
        Child(prefab, "Hit Window", typeof(SpriteRenderer), typeof(VisibleHitWindow)).GetComponent<VisibleHitWindow>().DepthOffset = HitOffset;
        Neck(prefab, player, lanes);
        Meters(prefab);
        if (player is DrumsPlayer)
        {
            foreach (string side in new[] { "Left", "Right" })
            {
                TrackSidebarColoring sidebar = Child(prefab, "Sidebar " + side, typeof(SpriteRenderer), typeof(TrackSidebarColoring)).GetComponent<TrackSidebarColoring>();
                Set(sidebar, "drunkModeColor", new Color(1f, 0.5f, 0f));
                Set(sidebar, "precisionModeColor", new Color(0f, 0.5f, 1f));
                // The field name is built from the side, giving trackSidebarLeft and
                // trackSidebarRight on the drums player.
                Set(player, "trackSidebar" + side, sidebar);
            }
        }
    }

    public static float LaneX(int lane, int lanes)
    {
        // This centres the lanes on x = 0. With 5 lanes, lane 0 gives (0 - 2) * 0.5 = -1 and lane
        // 4 gives 1; with 4 lanes, lane 3 gives (3 - 1.5) * 0.5 = 0.75; with 3 lanes the middle
        // lane sits at 0.
        return (lane - (lanes - 1) / 2f) * LaneSpacing;
    }

    private static GameObject NotePrefab<T>(string name, params string[] parts) where T : MonoBehaviour
    {
        GameObject prefab = Engine.Prefab(name);
        T view = prefab.AddComponent<T>();
        foreach (string part in parts)
        {
            // Each part name is both the child's name and the container field that its
            // SpriteRenderer fills.
            Set(view, part, Child<SpriteRenderer>(prefab, part));
        }
        Blanks(view);
        return prefab;
    }

    // The neck with a striker a lane (the drums' a pad), and its flames, glows, lane effects and particles.
    private static void Neck(GameObject prefab, BasePlayer player, int lanes)
    {
        GameObject strikeline = Child(prefab, "Strikeline");
        BaseNeckController neck = player is DrumsPlayer ? prefab.AddComponent<DrumsNeckController>()
            : player is GHLPlayer ? prefab.AddComponent<GHLNeckController>() : prefab.AddComponent<NeckController>();
        neck.fretAnimators = new BaseFretAnimator[lanes];
        for (int i = 0; i < lanes; i++)
        {
            GameObject fret = Child(strikeline, "Fret " + i);
            // Each fret sits at its lane's x and at the hit depth, from the same LaneX and
            // HitOffset that set the renderer's firstNoteXPos and hitOffset.
            fret.transform.localPosition = new Vector3(LaneX(i, lanes), 0f, HitOffset);
            neck.fretAnimators[i] = player is GHLPlayer ? GhlStriker(fret) : player is DrumsPlayer ? Striker<DrumsFretAnimator>(fret) : Striker<Fret_Animator>(fret);
            neck.fretAnimators[i].fretIndex = i;
        }
        // GHL gets seven flames although it has only three strikers; the other players get one
        // flame per lane.
        neck.flameAnimators = Effects(strikeline, "Flame", player is GHLPlayer ? 7 : lanes);
        if (player is GHLPlayer)
        {
            neck.laneEffectAnimators = Effects(strikeline, "Lane Effect", lanes);
            // GHL ends here with its lane effects, so it gets no open hit animator, no note
            // particles and none of the guitar or drums extras below.
            return;
        }
        OpenHitAnimator open = Child<OpenHitAnimator>(strikeline, "Open Hit");
        open.gameObject.AddComponent<AnimatorColorBehavior>().spriteRenderer = open.gameObject.AddComponent<SpriteRenderer>();
        Set(neck, "openHitAnimator", open);
        Set(neck, "noteParticles", Particles(strikeline, "Note Particles", lanes));
        if (neck is NeckController guitar)
        {
            guitar.glowAnimators = Effects(strikeline, "Glow", lanes);
            guitar.strikerAnimators = Effects(strikeline, "Striker Light", lanes);
            // Only the sustain note and sustain spark animators are made looping; glows and
            // striker lights are left not looping.
            guitar.noteAnimators = Effects(strikeline, "Sustain Note", lanes, true);
            guitar.sustainAnimators = Effects(strikeline, "Sustain Spark", lanes, true);
            Set(neck, "sustainParticles", Particles(strikeline, "Sustain Particles", lanes));
            return;
        }
        DrumsNeckController drums = (DrumsNeckController)neck;
        // There is one more kit flame than pads, so five for four lanes, while the other drum
        // effects get one per lane.
        drums.sustainFlameAnimators = Effects(strikeline, "Kit Flame", lanes + 1);
        drums.SecondaryFlameAnimators = Effects(strikeline, "Secondary Flame", lanes);
        drums.HopoAnimators = Effects(strikeline, "Ghost Flame", lanes);
        drums.AccentAnimators = Effects(strikeline, "Accent Flame", lanes);
        Set(neck, "accentParticles", Particles(strikeline, "Accent Particles", lanes));
    }

    private static T Striker<T>(GameObject fret) where T : Fret_Animator
    {
        T striker = fret.AddComponent<T>();
        // All seven parts are made as named children and set into the fields of the same name, for
        // both Fret_Animator and DrumsFretAnimator.
        foreach (string part in new[] { "FretBody", "FretFront", "FretBack", "fretRingTop", "fretRingBottom", "FretCore", "FretGlow" })
        {
            Set(striker, part, Child<SpriteRenderer>(fret, part));
        }
        striker.FretMask = Child<SpriteMask>(fret, "FretMask");
        Blanks(striker);
        return striker;
    }

    private static GHLFret_Animator GhlStriker(GameObject fret)
    {
        GHLFret_Animator striker = fret.AddComponent<GHLFret_Animator>();
        striker.FretRenderer = Child<SpriteRenderer>(fret, "Striker");
        Blanks(striker);
        return striker;
    }

    // Looping effects play while a sustain is held.
    private static Animator[] Effects(GameObject parent, string name, int count, bool loop = false)
    {
        Animator[] effects = new Animator[count];
        for (int i = 0; i < count; i++)
        {
            effects[i] = Child<Animator>(parent, name + " " + i);
            effects[i].loop = loop;
        }
        return effects;
    }

    private static ParticleSystem[] Particles(GameObject parent, string name, int count)
    {
        ParticleSystem[] particles = new ParticleSystem[count];
        for (int i = 0; i < count; i++)
        {
            particles[i] = Child<ParticleSystem>(parent, name + " " + i);
        }
        return particles;
    }

    private static void Meters(GameObject prefab)
    {
        ComboColor combo = Child<ComboColor>(prefab, "Combo Meter");
        combo.BackgroundRenderer = Child<SpriteRenderer>(combo.gameObject, "Background");
        combo.TensRenderer = Child<SpriteRenderer>(combo.gameObject, "Tens");
        combo.LeftRenderer = Child<SpriteRenderer>(combo.gameObject, "Left");
        combo.RightRenderer = Child<SpriteRenderer>(combo.gameObject, "Right");
        Blanks(combo);
        HealthContainer rock = Child<HealthContainer>(prefab, "Rock Meter");
        rock.MidIndicator = Child(rock.gameObject, "Mid");
        rock.FullIndicator = Child(rock.gameObject, "Full");
        rock.NormalStateObject = Child(rock.gameObject, "Normal");
        rock.FillTransform = Child(rock.gameObject, "Fill").transform;
        rock.BarRenderer = Child<SpriteRenderer>(rock.gameObject, "Bar");
        rock.EmptyColor = new Color(0f, 1f, 0f);
        rock.WarningColor = new Color(1f, 1f, 0f);
        rock.FullColor = new Color(1f, 0f, 0f);
        rock.StartPosition = new Vector3(0f, -1f, 0f);
        rock.EndPosition = new Vector3(0f, 1f, 0f);
    }

    // Every sprite field of the component (and its bases) gets a blank sprite named after it; every sprite array the
    // frames of a note animation.
    private static void Blanks(Component component)
    {
        // The loop walks from the concrete type up to MonoBehaviour, so the argument has to derive
        // from MonoBehaviour for the loop to stop. The walk is needed because GetFields does not
        // return a base class's private fields, and DeclaredOnly keeps each level's fields from
        // being visited twice.
        for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.FieldType == typeof(Sprite))
                {
                    field.SetValue(component, Blank(field.Name));
                }
                else if (field.FieldType == typeof(Sprite[]))
                {
                    // Each array gets NoteAnimator.FrameCount sprites, named with the field name
                    // followed by the index.
                    Sprite[] frames = new Sprite[NoteAnimator.FrameCount];
                    for (int i = 0; i < frames.Length; i++)
                    {
                        frames[i] = Blank(field.Name + " " + i);
                    }
                    field.SetValue(component, frames);
                }
            }
        }
    }

    private static Sprite Blank(string name)
    {
        Sprite sprite = Sprite.Create(null, new Rect(0f, 0f, 1f, 1f), Vector2.zero);
        sprite.name = name;
        return sprite;
    }
}
