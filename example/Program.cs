// The start: plays the engine's part. It lays out the objects a scene would hold, hosts a game with one remote
// client, and plays frames of 1/50 s with the keys read from standard input, a line at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using UnityEngine;

public class Game
{
    public GameObject World, Marker;
    public SubmarineScript Submarine;
    public NetworkManagerScript Manager;
    public NetworkConnectionToClient HostConnection = new(0), RemoteConnection = new(1);

    /// <summary>
    /// Creates an object that joins the scene list as it is constructed, hangs it under the given
    /// parent, or at the root when the parent is null, and puts it at local height y; the parent's
    /// transform keeps that local position.
    /// </summary>
    static GameObject Make(string name, GameObject parent, float y = 0)
    {
        var made = new GameObject(name);
        made.transform.parent = parent?.transform;
        made.transform.localPosition = new Vector3(0, y, 0);
        return made;
    }

    // Lays out the objects a scene would hold, wired as its inspector would wire them, then hosts the game: the
    // submarine runs as on the server, and the host's own connection and one remote client join.
    public static Game Load()
    {
        // This must come first: every GameObject constructor adds itself to the scene list, and
        // this clears that list, the started scripts, the time and the keys held, so each load
        // starts from an empty scene.
        Engine.LoadScene();
        var game = new Game { World = Make("AllThatsNotTheSub", null) };
        var terrain = Make("Terrain", game.World, -100);
        terrain.AddComponent<Terrain>().terrainData = new TerrainData { size = new Vector3(10000, 10000, 10000) };
        var sub = Make("Submarine", null, -10);
        sub.tag = "Submarine";
        var submarine = game.Submarine = sub.AddComponent<SubmarineScript>();
        // Nothing spawns the submarine through NetworkServer here, so its server flag is set by
        // hand before the first frame runs its Start.
        submarine.isServer = true;
        submarine.OceanSurfaceObject = Make("OceanSurface", game.World);
        submarine.AllThatsNotTheSubObject = game.World;
        submarine.CubeCenter = Make("CubeCenter", sub);
        submarine.CubeVelocityIndicator = Make("CubeVelocityIndicator", sub);
        submarine.BallastWaterObject = Make("BallastWater", sub);
        // With the submarine at y -10 and no rotation, the ballast water ranges between world y
        // -12 and -11, and the leak water between -11 and -9.
        submarine.BallastWaterStartPosObject = Make("BallastWaterStart", sub, -2);
        submarine.BallastWaterEndPosObject = Make("BallastWaterEnd", sub, -1);
        submarine.LeakWaterObject = Make("LeakWater", sub);
        submarine.LeakWaterStartPosObject = Make("LeakWaterStart", sub, -1);
        submarine.LeakWaterEndPosObject = Make("LeakWaterEnd", sub, 1);
        submarine.WaterParticlesObjects = new[] { Make("Bubbles", sub) };
        // The one water particle object gets a particle system; the tests read its velocity
        // module.
        submarine.WaterParticlesObjects[0].AddComponent<ParticleSystem>();
        var hologram = Make("HologramTable", sub).AddComponent<HologramTerrainScript>();
        hologram.TheMainTerrain = terrain;
        hologram.TheSubmarine = sub;
        // The marker is a child of the table; it is kept on the game so Report and the tests can
        // read its local position.
        hologram.TheSubmarinePositionHologram = game.Marker = Make("SubmarineMarker", hologram.gameObject);
        hologram.AllThatsNotTheSub = game.World;
        var prefab = Make("Player", null);
        // As a prefab it is skipped by frames and tag searches; the copies made from it are new
        // objects without the flag, so they run and can be found.
        prefab.IsPrefab = true;
        prefab.tag = "Player";
        prefab.AddComponent<CharacterController>();
        var player = prefab.AddComponent<PlayerScript>();
        // The camera sits 1.6 above the player's origin; every player copy carries the MainCamera
        // tag at first.
        var camera = player.CameraObject = Make("Camera", prefab, 1.6f);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        var view = camera.AddComponent<CameraScript>();
        view.IsCameraUnderwater = true;
        view.material = new Material { name = "Underwater" };
        player.FlashlightObject = Make("Flashlight", camera);
        // The spawn point is a child of the submarine at its origin.
        game.Manager = Make("NetworkManager", null).AddComponent<NetworkManagerScript>();
        game.Manager.playerPrefab = prefab;
        game.Manager.start = Make("Start", sub).transform;
        // Joins are simulated by calling the override directly, the host's connection (id 0) first
        // and then the remote one (id 1); Report and the tests read each connection's player from
        // its identity afterwards.
        game.Manager.OnServerAddPlayer(game.HostConnection);
        game.Manager.OnServerAddPlayer(game.RemoteConnection);
        return game;
    }

    /// <summary>
    /// It reads the local camera's target texture, which Engine.Frame creates on the first frame,
    /// so at least one frame must have run; a shader float never set reads as 0.
    /// </summary>
    public string Report()
    {
        var player = HostConnection.identity.GetComponent<PlayerScript>();
        var remote = RemoteConnection.identity.GetComponent<PlayerScript>().CameraObject;
        return $"steering {Submarine.IsControllingSub}, {Submarine.SubmarinePressureKpa:F1} kPa, world {World.transform.position}, "
            + $"{(Submarine.LeakWaterObject.activeSelf ? "leak" : "ballast")} water, marker {Marker.transform.localPosition}, "
            + $"player {player.transform.position} facing {player.transform.forward}, flashlight {player.FlashlightObject.activeSelf}, "
            + $"cursor {Cursor.lockState}, remote camera {remote.tag} enabled {remote.GetComponent<Camera>().enabled}, "
            + $"shader time {player.CameraObject.GetComponent<CameraScript>().material.GetFloat("_TimeFloat"):F2}, drawn with {player.CameraObject.GetComponent<Camera>().targetTexture.DrawnWith?.name}";
    }
}

public static class Program
{
    public static void Main()
    {
        var game = Game.Load();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            // A leading whole number is the frame count, otherwise one frame is played: "3 W
            // LeftShift" plays three frames with both keys held, "W" or an empty line plays one; 0
            // or a negative count plays none but still reports.
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count == 0 || !int.TryParse(words[0], out var frames)) frames = 1;
            else words.RemoveAt(0);
            var keys = new List<KeyCode>();
            float mouseX = 0, mouseY = 0;
            string unknown = null;
            foreach (var word in words)
            {
                // Enum.TryParse also accepts numbers and is case-sensitive here, so IsDefined
                // keeps only values of the enum and "w" counts as unknown; MouseX= and MouseY= are
                // seven characters, which the slice skips.
                if (Enum.TryParse(word, out KeyCode key) && Enum.IsDefined(key)) keys.Add(key);
                else if (word.StartsWith("MouseX=") && float.TryParse(word[7..], out var x)) mouseX = x;
                else if (word.StartsWith("MouseY=") && float.TryParse(word[7..], out var y)) mouseY = y;
                else unknown ??= word;
            }
            // Such a line plays no frame and leaves the keys held before as they were.
            if (unknown != null)
            {
                Console.WriteLine($"unknown word {unknown}: line skipped");
                continue;
            }
            // The keys stay held for every frame of the line, but each counts as pressed only on
            // the first of them, since each frame stores them as held before.
            Engine.SetInput(keys, mouseX, mouseY);
            // A frame lasts 1/50 s, which is 0.02 s.
            for (int i = 0; i < frames; i++) Engine.Frame(1 / 50f);
            Console.WriteLine(game.Report());
        }
        // The test expects only the host's player to remain findable by the Player tag after the
        // remote connection leaves.
        game.Manager.OnServerDisconnect(game.RemoteConnection);
        var players = GameObject.FindGameObjectsWithTag("Player").Select(p => p.GetComponent<PlayerScript>().isLocalPlayer ? "the host's" : "a remote one");
        Console.WriteLine("the remote client left; players left: " + string.Join(", ", players));
    }
}
