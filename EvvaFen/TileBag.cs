/*
 * Builds a shuffled pool of tiles from an embedded XML resource and hands out random draws. The
 * constructor expands each tile element into as many separate copies as its amount attribute
 * gives, then moves them in random order into _tiles. GetTiles removes random tiles and AddTiles
 * puts tiles back at the end, so TileBagCount always equals the tiles currently in the bag; Game
 * checks it before drawing so as not to ask for more than remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;

namespace EvvaFen
{
    public class TileBag
    {
        #region Variables
        private List<Tile> _tiles; 
        #endregion

        #region Constructors
        public TileBag(string tilesXmlFile)
        {
            List<Tile> baseTiles = new List<Tile>();
            var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("EvvaFen.Properties." + tilesXmlFile);
            XmlTextReader reader = new XmlTextReader(stream);
            reader.XmlResolver = null;
            while (reader.Read())
            {
                if (reader.Name == "tile")
                {
                    // An element with amount="9" and value="1" yields nine separate Tile objects;
                    // a missing amount converts to 0 and adds none.
                    int amount = Convert.ToInt32(reader.GetAttribute("amount"));
                    string letter = reader.GetAttribute("letter");
                    int value = Convert.ToInt32(reader.GetAttribute("value"));
                    for (int i = 0; i < amount; i++)
                    {
                        baseTiles.Add(new Tile(letter, value));
                    }
                }
            }
            reader.Close();
            Random random = new Random();
            _tiles = new List<Tile>();
            // Takes a random remaining tile each pass until the source list is empty, giving a
            // shuffled order.
            while (baseTiles.Count > 0)
            {
                int index = random.Next(0, baseTiles.Count);
                _tiles.Add(baseTiles[index]);
                baseTiles.RemoveAt(index);
            }
        } 
        #endregion

        #region Properties
        public int TileBagCount
        {
            get { return _tiles.Count; }
        } 
        #endregion

        #region Methods
        /// <summary>
        /// Returns null both when the bag is empty and when fewer tiles remain than requested; with
        /// five left, asking for seven gives null, while asking for five empties the bag. Drawn
        /// tiles are removed, so no tile is handed out twice.
        /// </summary>
        public List<Tile> GetTiles(int amount)
        {
            List<Tile> randomTiles = new List<Tile>();

            Random random = new Random();
            int index = 0;

            if (_tiles.Count == 0)
            {
                return null; 
            }

            if (_tiles.Count < amount)
            {
                return null;
            }

            for (int i = 0; i < amount; i++)
            {
                index = random.Next(0, _tiles.Count);
                Tile chosenTile = _tiles.ElementAt<Tile>(index);
                _tiles.RemoveAt(index);
                randomTiles.Add(chosenTile);
            }

            return randomTiles;
        }

        /// <summary>
        /// Appends to the end; order does not matter because draws pick random positions.
        /// </summary>
        public void AddTiles(List<Tile> tiles)
        {
            foreach (Tile tile in tiles)
            {
                _tiles.Add(tile);
            }
        } 
        #endregion
    }
}
