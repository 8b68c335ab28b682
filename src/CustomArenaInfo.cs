/*
 * Holds a user-built arena as plain data and converts it to and from JSON. CustomArenaInfo owns a
 * list of placed props and an optional terrain, which in turn owns road and river paths, trees and
 * its texture lists. Each nested class reads itself from a JSONObject in its constructor and
 * writes itself back with ToJSON, so reading and writing recurse down the same tree.
 * QuameLia_UserArenasResponse turns the reply's "arenas" array into CustomArenaInfo objects the
 * first time the list is read. Terrain textures themselves are never written to the JSON, only
 * their counts.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Contains list of arenas, or an empty list if reason has a value.
/// </summary>
public class QuameLia_UserArenasResponse : QuameLia_ReasonResponse
{
    private List<CustomArenaInfo> _arenas = null;
    /// <summary>
    /// Built on first read and cached in _arenas, so later reads return the same list even if
    /// contentJson changes afterwards.
    /// </summary>
    public List<CustomArenaInfo> arenas
    {
        get
        {
            if (_arenas == null)
            {
                _arenas = new List<CustomArenaInfo>();

                // An error reply holds a reason and no "arenas" field: the list stays empty.
                if (!contentJson.HasField("arenas"))
                    return _arenas;

                foreach (JSONObject aj in contentJson["arenas"])
                {
                    // Entries that are not objects or arrays, such as a bare number or string, are
                    // skipped rather than parsed.
                    if (!aj.isContainer)
                        continue;

                    // A parse failure in one arena is logged and only that arena is left out, so
                    // the rest still load; the list can therefore hold fewer arenas than the reply
                    // listed.
                    try
                    {
                        CustomArenaInfo cai = new CustomArenaInfo(aj);
                        _arenas.Add(cai);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Encountered error while loading custom arena list: " + ex);
                    }
                }
            }

            return _arenas;
        }
    }
}

/// <summary>
/// Class for arena info
/// </summary>
public class CustomArenaInfo
{
    /// <summary>
    /// Empty for an arena not yet saved; ToJSON omits "_id" while it is empty or null, and
    /// SaveArena overwrites it with the id the server returns.
    /// </summary>
    public string id = "";
    public int ownerUserId = -1;
    public string name = "";
    public List<Prop> props = new List<Prop>();
    /// <summary>
    /// Null when the arena has no terrain; the JSON constructor and ToJSON both skip the "terrain"
    /// field in that case.
    /// </summary>
    public Terrain terrain = null;

    /// <summary>
    /// Creates a new arena
    /// </summary>
    /// <param name="id">The id of the new arena. Blank if it will be saved to a new arena</param>
    /// <param name="ownerUserId">The user id of the owner of the new arena</param>
    /// <param name="name">Name of the new arena</param>
    public CustomArenaInfo(string id, int ownerUserId, string name)
    {
        this.id = id;
        this.ownerUserId = ownerUserId;
        this.name = name;
    }

    /// <summary>
    /// Creates a CustomArenaInfo from a JSONObject
    /// </summary>
    /// <param name="arenaJson">JSON that represents a CustomArenaInfo</param>
    public CustomArenaInfo(JSONObject arenaJson)
    {
        if (arenaJson.HasField("_id"))
        {
            id = arenaJson["_id"].str;
        }
        // JSON numbers are read as floats and the cast truncates toward zero, e.g. 12.0 gives 12.
        ownerUserId = (int)arenaJson["owner_user_id"].n;
        name = arenaJson["name"].str;
        // Owner id, name and props are read without a presence check; only "_id" and "terrain" are
        // treated as optional.
        foreach (JSONObject pj in arenaJson["props"])
        {
            props.Add(new Prop(pj));
        }

        if (arenaJson.HasField("terrain"))
        {
            terrain = new Terrain(arenaJson["terrain"]);
        }
    }

    /// <summary>
    /// Converts this CustomArenaInfo to a JSON object
    /// </summary>
    public JSONObject ToJSON()
    {
        JSONObject json = new JSONObject();

        // Checking both null and empty keeps "_id" out of a new arena's JSON, and the JSON
        // constructor reads that back as the empty default id.
        if (id != null && id != "")
        {
            json.AddField("_id", id);
        }
        json.AddField("owner_user_id", ownerUserId);
        json.AddField("name", name);

        // Props are always written as an array, even when empty, since the reading constructor
        // iterates "props" without checking for it.
        JSONObject propsJson = new JSONObject(JSONObject.Type.ARRAY);
        foreach (Prop p in props)
            propsJson.Add(p.ToJSON());
        json.AddField("props", propsJson);

        if (terrain != null)
        {
            json.AddField("terrain", terrain.ToJSON());
        }

        return json;
    }

    /// <summary>
    /// Class for a placed object in an arena
    /// </summary>
    public class Prop
    {
        public string name;
        public Vector3 pos;
        public Vector3 rot;
        public Vector3 scale;

        public Prop(string name, Vector3 pos, Vector3 rot, Vector3 scale)
        {
            this.name = name;
            this.pos = pos;
            this.rot = rot;
            this.scale = scale;
        }

        public Prop(JSONObject propJSON)
        {
            name = propJSON["name"].str;
            pos = propJSON["pos"].vec3;
            rot = propJSON["rot"].vec3;
            scale = propJSON["scale"].vec3;
        }

        public JSONObject ToJSON()
        {
            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("name", name);
            json.AddField("pos", pos);
            json.AddField("rot", rot);
            json.AddField("scale", scale);

            return json;
        }
    }

    /// <summary>
    /// Class for data about an arena's terrain
    /// </summary>
    public class Terrain
    {
        public Vector3 size;
        public Texture2D heightTexture;
        public List<Path> roads = new List<Path>();
        public List<Path> rivers = new List<Path>();
        public List<Tree> trees = new List<Tree>();

        /// <summary>
        /// The texture lists are filled by callers, not by the JSON constructor; SaveArena uploads
        /// each texture in a separate request after the arena JSON is saved.
        /// </summary>
        public List<Texture2D> splatTextures = new List<Texture2D>();
        private int _splatTotal = 0;
        /// <summary>
        /// Read-only: set from "splat_total" when loaded, and reset to splatTextures.Count each
        /// time ToJSON runs.
        /// </summary>
        public int splatTotal
        {
            get
            {
                return _splatTotal;
            }
        }

        public List<Texture2D> detailTextures = new List<Texture2D>();
        private int _detailTotal = 0;
        public int detailTotal
        {
            get
            {
                return _detailTotal;
            }
        }

        public Terrain(Vector3 size)
        {
            this.size = size;
        }

        /// <summary>
        /// Restores only counts and geometry: heightTexture and the splat and detail lists stay
        /// empty, while splatTotal and detailTotal report how many textures the saved arena had,
        /// e.g. a "splat_total" of 3 alongside an empty splatTextures list.
        /// </summary>
        public Terrain(JSONObject terrainJSON)
        {
            size = terrainJSON["size"].vec3;
            _splatTotal = (int)terrainJSON["splat_total"].n;
            _detailTotal = (int)terrainJSON["detail_total"].n;

            foreach (JSONObject j in terrainJSON["roads"])
            {
                roads.Add(new Path(j));
            }

            foreach (JSONObject j in terrainJSON["rivers"])
            {
                rivers.Add(new Path(j));
            }

            foreach (JSONObject j in terrainJSON["trees"])
            {
                trees.Add(new Tree(j));
            }
        }

        public JSONObject ToJSON()
        {
            JSONObject terrainJSON = new JSONObject(JSONObject.Type.OBJECT);
            terrainJSON.AddField("size", size);
            // Recomputing the totals here keeps the written counts equal to the textures held now
            // and leaves the properties reporting those counts afterwards; e.g. two splat textures
            // write "splat_total": 2 whatever value was loaded before.
            _splatTotal = splatTextures.Count;
            terrainJSON.AddField("splat_total", splatTotal);
            _detailTotal = detailTextures.Count;
            terrainJSON.AddField("detail_total", detailTotal);
            JSONObject pathsJSON;

            // pathsJSON gets a fresh array before each list, so roads, rivers and trees never
            // share entries.
            pathsJSON = new JSONObject(JSONObject.Type.ARRAY);
            foreach (Path pj in roads)
            {
                pathsJSON.Add(pj.ToJSON());
            }
            terrainJSON.AddField("roads", pathsJSON);

            pathsJSON = new JSONObject(JSONObject.Type.ARRAY);
            foreach (Path pj in rivers)
            {
                pathsJSON.Add(pj.ToJSON());
            }
            terrainJSON.AddField("rivers", pathsJSON);

            // Trees reuse the same variable but are serialized with Tree.ToJSON, not Path.ToJSON.
            pathsJSON = new JSONObject(JSONObject.Type.ARRAY);
            foreach (Tree t in trees)
            {
                pathsJSON.Add(t.ToJSON());
            }
            terrainJSON.AddField("trees", pathsJSON);

            return terrainJSON;
        }
    }

    /// <summary>
    /// Class for path data in an arena
    /// </summary>
    public class Path
    {
        public string name;
        public int width;
        public int smoothness;
        public int textureId;

        public List<Vector3> nodes = new List<Vector3>();

        public Path(string name, int width, int smoothness, int textureId)
        {
            this.name = name;
            this.width = width;
            this.smoothness = smoothness;
            this.textureId = textureId;
        }

        public Path(JSONObject pathJSON)
        {
            name = pathJSON["name"].str;
            // Width, smoothness and texture id are whole numbers, so any fractional JSON value is
            // truncated.
            width = (int)pathJSON["width"].n;
            smoothness = (int)pathJSON["smoothness"].n;
            textureId = (int)pathJSON["texture_id"].n;
            nodes.Clear();

            foreach (JSONObject nj in pathJSON["nodes"])
            {
                nodes.Add(nj.vec3);
            }
        }

        public JSONObject ToJSON()
        {
            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("name", name);
            json.AddField("width", width);
            json.AddField("smoothness", smoothness);
            json.AddField("texture_id", textureId);

            JSONObject nodesJSON = new JSONObject(JSONObject.Type.ARRAY);
            foreach (Vector3 node in nodes)
            {
                nodesJSON.Add(node);
            }
            json.AddField("nodes", nodesJSON);

            return json;
        }
    }

    /// <summary>
    /// Class for tree data in an arena
    /// </summary>
    public class Tree
    {
        public Vector3 pos;
        public float widthScale;
        public float heightScale;
        public Color color;
        public int treeIndex;

        public Tree(Vector3 pos, float widthScale, float heightScale, Color color, int treeIndex)
        {
            this.pos = pos;
            this.widthScale = widthScale;
            this.heightScale = heightScale;
            this.color = color;
            this.treeIndex = treeIndex;
        }

        public Tree(JSONObject treeJSON)
        {
            pos = treeJSON["pos"].vec3;
            widthScale = treeJSON["width_scale"].n;
            heightScale = treeJSON["height_scale"].n;

            // Colour is stored as three components, so alpha is never saved and always comes back
            // as 1; e.g. (0.2, 0.5, 0.1, 0.4) round-trips as (0.2, 0.5, 0.1, 1).
            Vector3 colorVec = treeJSON["color"].vec3;
            color = new Color(colorVec.x, colorVec.y, colorVec.z, 1);

            treeIndex = (int)treeJSON["tree_index"].n;
        }

        public JSONObject ToJSON()
        {
            JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
            json.AddField("pos", pos);
            json.AddField("width_scale", widthScale);
            json.AddField("height_scale", heightScale);
            // Only red, green and blue are written, packed into the x, y and z of a Vector3.
            Vector3 colorVec = new Vector3(color.r, color.g, color.b);
            json.AddField("color", colorVec);
            json.AddField("tree_index", treeIndex);

            return json;
        }
    }
}
