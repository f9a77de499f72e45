/*
 * Holds one card's stat row in private serialized fields, read and written through get/set
 * properties that perform no checks. Id and Evolution are strings, while rarity, attack type and
 * the combat values are plain ints whose ranges nothing here enforces.
 */
using UnityEngine;

    /// <summary>
    /// Project data holder for meta card collection ID
    /// </summary>
    [System.Serializable]
    public class ProjectCardsPlayersData
    {
        /// <summary>
        /// Nothing here checks that id is unique, so duplicate ids within a dataArray go undetected
        /// by this class.
        /// </summary>
        [SerializeField]
        private string id;
        [SerializeField]
        private string ability;
        [SerializeField]
        private int hp;
        [SerializeField]
        private int attack;
        [SerializeField]
        private int speed;
        /// <summary>
        /// Rarity is stored as a raw int. It is neither bounded nor mapped to any rarity type here.
        /// </summary>
        [SerializeField]
        private int rarity;
        [SerializeField]
        private string evolution;
        [SerializeField]
        private int defence;
        /// <summary>
        /// attacktype and attacknum are independent ints, and no relation between them is enforced.
        /// </summary>
        [SerializeField]
        private int attacktype;
        [SerializeField]
        private int attacknum;
        /// <summary>
        /// armor, shield, spikes and lifedrain are stored exactly as given, with zero or negative
        /// values accepted.
        /// </summary>
        [SerializeField]
        private int armor;
        [SerializeField]
        private int shield;
        [SerializeField]
        private int spikes;
        [SerializeField]
        private int lifedrain;



        /// <summary>
        /// Every setter below writes straight to its field without validation or change
        /// notification.
        /// </summary>
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Ability
        {
	        get { return ability; }
	        set { ability = value; }
        }

        public int Hp
        {
	        get { return hp; }
	        set { hp = value; }
        }

        public int Attack
        {
	        get { return attack; }
	        set { attack = value; }
        }

        public int Speed
        {
	        get { return speed; }
	        set { speed = value; }
        }

        public int Rarity
        {
	        get { return rarity; }
	        set { rarity = value; }
        }

        public string Evolution
        {
	        get { return evolution; }
	        set { evolution = value; }
        }

        public int Defence
        {
	        get { return defence; }
	        set { defence = value; }
        }

        public int Attacktype
        {
	        get { return attacktype; }
	        set { attacktype = value; }
        }

        public int Attacknum
        {
	        get { return attacknum; }
	        set { attacknum = value; }
        }

        public int Armor
        {
	        get { return armor; }
	        set { armor = value; }
        }

        public int Shield
        {
	        get { return shield; }
	        set { shield = value; }
        }

        public int Spikes
        {
	        get { return spikes; }
	        set { spikes = value; }
        }

        public int Lifedrain
        {
	        get { return lifedrain; }
	        set { lifedrain = value; }
        }
    }
