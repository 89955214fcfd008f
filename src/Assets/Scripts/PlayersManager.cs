/*
 * Keeps the list of player profiles in one JSON file and each player's save game in its own file.
 * Init creates an empty PlayersData, then Load replaces it from players.dat under SavePath if that
 * file exists, then Save writes it back, so the folder and file exist after the first successful
 * Init. Each Player stores its SaveGame in a subfolder named after its id, and Player.Load creates
 * a fresh SaveGame when no file exists yet. PlayersData tracks the current player by id and hands
 * out ids from curMaxID, which grows with each added player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Serialization;
/// <summary>
/// Управляет профилями игроков и их играми
/// </summary>

public class PlayersManager : GlobalManager
{
    protected PlayersData players;
    
    [SerializeField]
    public string  saveFolder   = "Saves";
    
    public PlayersData Players
    {
        get {  return players;  }
    }
    public override bool Init()
    {
        // Repeated calls return at once; after a failure initialized stays false, so a later call
        // tries again.
        if (initialized) { return true; }
        
        try {
            players = new PlayersData();
            // Load must run before Save: saving first would overwrite an existing players.dat with
            // the empty list.
            Load();
            Save();
            initialized = true;
        } catch (Exception e) {
            Debug.Log( "Cant initialize PlayersManager: " + e.Message );
        }
        
        return initialized;
    }
    public void PostInit()
    {
        object test = UnitySerializer.currentlySerializingObject;
    }
    
    public string SavePath
    {
        get
        {
            // The data path for the publisher joined with saveFolder, which defaults to "Saves".
            return DataPathProvider.CreateDataPath(Settings.publisher) + "/" + saveFolder;
        }
    }
    public void Load()
    {
        string path = SavePath;
        
        if (!Directory.Exists(path))
        {
            // Creating the folder here lets Save write players.dat even on the first run.
            Directory.CreateDirectory(path);
        }
        path = path + "/players.dat";
        if (File.Exists(path))
        {
            try {
                FileStream file = File.Open(path, FileMode.Open, FileAccess.Read);
                // If reading fails, the exception is logged and players keeps the empty
                // PlayersData set up by Init.
                players = UnitySerializer.JSONDeserialize<PlayersData>(file);
                file.Close();
            } catch (Exception e) {
                Debug.Log("Error during loading game for player " + name  + ": " + (e.InnerException != null ? e.InnerException.Message : e.Message));
            }
        }
    }
    public void Save()
    {
        try
        {
            string path = SavePath + "/players.dat";
            // FileMode.Create truncates any existing file, so the whole list is rewritten on every
            // save.
            FileStream file = File.Open(path, FileMode.Create,  FileAccess.Write, FileShare.None);
            UnitySerializer.JSONSerialize(players, file);
            file.Close();
        }
        catch (Exception e)
        {
            Debug.Log("Save game failed: " + e.Message);
        }
    }

    /// <summary>
    /// Only name and id are serialized into players.dat; save and the path properties are marked
    /// DoNotSerialize, so game state lives only in the per-player game.sav files.
    /// </summary>
    public class Player
    {
        public Player()
        {
            name = string.Empty;
            id   = 0;
        }
        
        public Player(string plName, uint plID)
        {
            name = plName;
            id   = plID;
        }
        
        public string name;
        public uint id;
        
        [DoNotSerialize]
        public SaveGame save;
        
        [DoNotSerialize]
        public string SavePath
        {
            get
            {
                if (GlobalsBridge.Instance.PlayersManager)
                    return GlobalsBridge.Instance.PlayersManager.SavePath + "/" + id + "/game.sav";
                return string.Empty;
            }
        }
        [DoNotSerialize]
        public string SaveDirectory
        {
            get
            {
                if (GlobalsBridge.Instance.PlayersManager)
                    return GlobalsBridge.Instance.PlayersManager.SavePath + "/" + id;
                return string.Empty;
            }
        }
        
        
        public bool Save()
        {
            // There is nothing to write until a save has been loaded or created, so this reports
            // failure.
            if (save == null) { return false; }
            
            try {
                if (!Directory.Exists(SaveDirectory))
                {
                    Directory.CreateDirectory(SaveDirectory);
                }
                FileStream file = File.Open(SavePath, FileMode.Create,  FileAccess.Write, FileShare.None);
                UnitySerializer.JSONSerialize(save, file);
                file.Close();
            } catch (Exception e) {
                Debug.Log("Error during saving game from player " + name  + ": " + (e.InnerException != null ? e.InnerException.Message : e.Message));
                return false;
            }
            return true;
        }
        public bool Load()
        {
            // With no game.sav a new SaveGame(true) is created; otherwise the file is deserialized
            // and Deserialized is called on the result.
            if (HasSaves())
            {
                try {
                    FileStream file = File.Open(SavePath, FileMode.Open, FileAccess.Read);
                    save = UnitySerializer.JSONDeserialize<SaveGame>(file);
                    file.Close();
                    if (save != null)
                        save.Deserialized();
                } catch (Exception e) {
                    Debug.Log("Error during loading game for player " + name  + ": " + (e.InnerException != null ? e.InnerException.Message : e.Message));
                    return false;
                }
            }
            else
            {
                save = new SaveGame(true);
            }
            // Settings are applied whether the save was loaded or newly created.
            save.ApplySettings();
            return true;
        }
        
        public bool HasSaves()
        {
            return File.Exists(SavePath);
        }
    }

    [Serializable]
    public class PlayersData
    {
        public List<Player> players;
        public uint         currentPlayer;
        /// <summary>
        /// Ids start at 1, so a Player built with the parameterless constructor (id 0) never
        /// matches an id handed out here. Because currentPlayer starts at 0, CurrentPlayer is null
        /// until it is set.
        /// </summary>
        public uint         curMaxID = 1; 
        
        public PlayersData()
        {
            players = new List<Player>();
        }

        [DoNotSerialize]
        public List<Player> Players
        {
            get { return players; }
        }

        [DoNotSerialize]
        public Player CurrentPlayer
        {
            get
            {
                for (int plIndex = 0; plIndex < players.Count; ++plIndex)
                {
                    if (players[plIndex].id == currentPlayer)
                        return players[plIndex];
                }
                return null;
            }
            set
            {
                if (players.Contains(value) && currentPlayer != value.id)
                {
                    currentPlayer = value.id;
                    if (value.save != null)
                        value.save.ApplySettings();
                    XpromoDemo.Log("ce_profilechange()");
                }
            }
        }

        /// <summary>
        /// Names must be unique: a duplicate returns null without using up an id. For example, with
        /// curMaxID 1, adding "A" gives id 1 and leaves curMaxID at 2.
        /// </summary>
        public Player AddPlayer(string name)
        {
            for (int plIndex = 0; plIndex < players.Count; ++plIndex)
            {
                if (players[plIndex].name == name)
                    return null;
            }
            Player pl = new Player(name, curMaxID);
            players.Add(pl);
            ++curMaxID;
            return pl;
        }
        /// <summary>
        /// Only the first match is removed. currentPlayer and the files on disk are left as they
        /// are, and curMaxID is not lowered, so ids are never reused.
        /// </summary>
        public void RemovePlayer(string name)
        {
            for (int plIndex = 0; plIndex < players.Count; ++plIndex)
            {
                if (players[plIndex].name == name)
                {
                    players.RemoveAt(plIndex);
                    return;
                }
            }
        }
        public Player GetPlayer(string name)
        {
            for (int plIndex = 0; plIndex < players.Count; ++plIndex)
            {
                if (players[plIndex].name == name)
                    return players[plIndex];
            }
            return null;
        }
        public Player GetPlayer(uint id)
        {
            for (int plIndex = 0; plIndex < players.Count; ++plIndex)
            {
                if (players[plIndex].id == id)
                    return players[plIndex];
            }
            return null;
        }
        public int GetPlayersCount()
        {
            return players.Count;
        }
        /// <summary>
        /// Returns the current value and then increments it, sharing the counter with AddPlayer.
        /// </summary>
        public uint GeneratePlayerID()
        {
            return curMaxID++;
        }
    }
}
