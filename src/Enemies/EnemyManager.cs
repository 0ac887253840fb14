/*
 * Runs the enemy side of a level: five rows of active units fed from per-type pools of prebuilt
 * units, a bullet pool, and per-row lists of explosive shards. In script mode SetAllyManager
 * prebuilds one unit per script entry, and Update releases them on a timer while sliding preview
 * icons along a bar. In wait mode there is no script and rows 0 to 3 are kept stocked with type-6
 * units. Units created mid-frame wait in a pending list until the end of Update, and removed units
 * go back to their pools.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Rates; using Weapons;

namespace Enemies
{
    /// <summary>
    /// Call order: a constructor, then SetAllyManager (which fills the pools and, in wait mode,
    /// seats the first units), then optionally SetRateManager, then Update and Draw each frame.
    /// </summary>
    public class EnemyManager
    {
        /// <summary>
        /// Number of unit types; type IDs 0 to 13 index m_characterQueue, and Update returns
        /// removed units whose Type() falls in this range to that pool.
        /// </summary>
        const int EnemyTypes = 14;

        /// <summary>
        /// Active units, one list per row, rows 0 to 4; a unit's row index is also what ResetState
        /// and its Update receive.
        /// </summary>
        private List<EnemyUnit>[] m_characters;
        /// <summary>
        /// Idle units by type, taken from the front when spawned and appended when removed; SpawnAt
        /// caps each pool at 60.
        /// </summary>
        private List<EnemyUnit>[] m_characterQueue;

        /// <summary>
        /// Delay in ms that spawnTimer must exceed before the next script entry spawns.
        /// </summary>
        private int m_iNextSpawnTime;

        private Player.AllyManager m_allyManager;
        /// <summary>
        /// Count of script entries processed so far, including those skipped for an empty pool;
        /// also the index of the next entry.
        /// </summary>
        private int spawnedEnemies;

        /// <summary>
        /// Set once any non-bullet unit reaches X below 0; nothing in this class clears it.
        /// </summary>
        private bool m_bEnemyEscaped;

        private ImportData.SpawnerImportData m_spawnData; 

        /// <summary>
        /// Shards per row; ActivateShards detonates them and Update drops those whose owner has
        /// died.
        /// </summary>
        private List<Weapons.ExplosiveShard>[] m_explosiveShards;
        /// <summary>
        /// Scratch lists reused across calls; unitsRange is the list EnemiesInRange hands out, so
        /// its contents last only until the next call.
        /// </summary>
        private List<ExplosiveShard> shardRemoveList;
        private List<EnemyUnit> unitsHitList;
        private List<EnemyUnit> unitsRange;

        SoundEffect expl;
        SpriteImage particleImg;


        /// <summary>
        /// Idle bullet units; Initialize puts 50 here and Update returns removed units of type -1.
        /// </summary>
        private List<EnemyUnit> m_bulletQueue;

        private int finishTime;

        bool waitMode;

        /// <summary>
        /// Targets given to each type-6 unit that SpawnAt builds; null until SetAllyManager runs.
        /// </summary>
        private List<EnemyUnit> m_targets;

        Rates.RateManager m_rateManager;

        /// <summary>
        /// One preview icon per script entry, at the same index as the entry.
        /// </summary>
        private List<RenderSprite> m_upcomingIcons;
        private RenderSprite upcomingBar;

        /// <summary>
        /// First icon index that Update and Draw still look at; it advances as icons leave the bar.
        /// </summary>
        int startIndex;

        /// <summary>
        /// Set by Fail; hides the bar and icons in Draw but does not stop Update.
        /// </summary>
        bool failed;

        /// <summary>
        /// Shared setup for both constructors: the five rows, fourteen pools, the bullet pool and
        /// the preview bar placed against the right screen edge.
        /// </summary>
        private void Initialize()
        {
            failed = false;
            startIndex = 0;
            m_upcomingIcons = new List<RenderSprite>();
            m_targets = null;
            

            particleImg = SpriteManager.GetImage("images/other/fireparticle");

            expl = SoundManager.GetSoundEffect("sounds/units/explode1");
            shardRemoveList = new List<ExplosiveShard>(30);

            unitsHitList = new List<EnemyUnit>(30);
            unitsRange = new List<EnemyUnit>(30);


            m_bEnemyEscaped = false;

            

            spawnedEnemies = 0;

            m_characters = new List<EnemyUnit>[5];
            m_explosiveShards = new List<ExplosiveShard>[5];

            for (int i = 0; i < 5; i++)
            {
                m_characters[i] = new List<EnemyUnit>(20);
                m_explosiveShards[i] = new List<ExplosiveShard>(10);
            }

            m_characterQueue = new List<EnemyUnit>[EnemyTypes];

            for (int i = 0; i < EnemyTypes; i++)
            {
                m_characterQueue[i] = new List<EnemyUnit>(60);
            }

            m_bulletQueue = new List<EnemyUnit>(30);

            for (int i = 0; i < 50; i++)
            {
                m_bulletQueue.Add(new BulletEnemy(0, new Vector2(), this));
            }

            upcomingBar = SpriteManager.GetSprite("images/controls/upcomingBar",
                new Vector2(0, 530.0f), -750.0f / PrototypeDefense.Game1.DepthDivisor);
            upcomingBar.Position = new Vector2(SceneRenderer.GetScreenDim().X - upcomingBar.WidthScale/2, upcomingBar.Position.Y);
        }

        /// <summary>
        /// Units created during the frame by CreateBullet and CreateSlime; Update clears it first
        /// and adds its contents to their rows last.
        /// </summary>
        List<EnemyUnit> m_lPendingUnits = new List<EnemyUnit>(100);

        /// <summary>
        /// Wait-mode constructor: with no script, Completed depends only on the rows being empty,
        /// and Update skips spawning and the icon bar.
        /// </summary>
        public EnemyManager()
        {
            Initialize();
            waitMode = true;
            m_spawnData = null;
            finishTime = 100000;

            m_iNextSpawnTime = 0;
        }
        

        public void Fail()
        {
            failed = true;
        }

        /// <summary>
        /// Script constructor: builds one preview icon per entry; the units themselves are only
        /// built later in SetAllyManager.
        /// </summary>
        public EnemyManager(ImportData.SpawnerImportData spawnData)
        {
            Initialize();
            waitMode = false;
            m_spawnData = spawnData;
            

            for (int i = 0; i < m_spawnData.SpawnDelays.Count; i++)
            {
                Rectangle rect;

                // Picks the icon's source rectangle on the sheet by unit type; IDs above 13 fall
                // to the default rectangle.
                switch (m_spawnData.UnitIDs[i])
                {
                    case 0: rect = new Rectangle(739, 131, 66, 97); break;//Paper Thin
                    case 1: rect = new Rectangle(739, 131, 66, 97); break;//Paper Thin
                    case 2: rect = new Rectangle(743, 653, 90, 100); break;//Simple Alien
                    case 3: rect = new Rectangle(692, 469, 154, 157); break;//Bull
                    case 4: rect = new Rectangle(548, 150, 124, 101); break;//Armor
                    case 5: rect = new Rectangle(598, 7, 199, 128); break;//Micro slime
                    case 6: rect = new Rectangle(450, 408, 130, 82); break;//Final Sniper
                    case 7: rect = new Rectangle(642, 925, 139, 99); break;//Robo Spawner
                    case 8: rect = new Rectangle(866, 628, 131, 119); break;//Big Alien
                    case 9: rect = new Rectangle(350, 7, 233, 135); break;//Big Slime
                    case 10: rect = new Rectangle(99, 52, 235, 84); break;//Turbo Slime
                    case 11: rect = new Rectangle(52, 388, 98, 129); break;//Electrobyter
                    case 12: rect = new Rectangle(524, 917, 105, 77); break; //Dinosaur
                    case 13: rect = new Rectangle(133, 163, 108, 93); break; //Dig Doug
                    default: rect = new Rectangle(769, 259, 27, 43); break; // Ghost Cutie
                }

                // Starting X is 550 plus the entry's spawn time over 5, one pixel per 5 ms, so an
                // entry at 2500 ms starts at X 1050. Depth runs from 0.8 for the first entry
                // toward 0.9 for the last.
                m_upcomingIcons.Add(SpriteManager.GetSprite("images/units/enemyPieces1", rect, new Vector2(550 + m_spawnData.SpawnTimes[i]/5f, 530),
                    0.8f + 0.1f*((float)i/(float)m_spawnData.SpawnDelays.Count)));
                // Types 0 and 1 get no visible icon, and Update keeps them at zero alpha.
                if (m_spawnData.UnitIDs[i] == 0 || m_spawnData.UnitIDs[i] == 1)
                    m_upcomingIcons.Last().Alpha = 0;
                m_upcomingIcons.Last().WidthScale=50;
            }

            finishTime = m_spawnData.SpawnDelays.Sum();

            // Each delay is counted from the previous spawn, so the first entry waits
            // SpawnDelays[0] ms from the start.
            m_iNextSpawnTime = m_spawnData.SpawnDelays[spawnedEnemies];
        }

        public void SetRateManager (Rates.RateManager manager)
        {
            m_rateManager = manager;
        }

        /// <summary>
        /// index is the row; the shard stays until detonated, until its owner dies, or until it
        /// passes X 1500 outside a detonation window.
        /// </summary>
        public void AddShard(ExplosiveShard shard, int index)
        {
            m_explosiveShards[index].Add(shard);
        }

        /// <summary>
        /// True once every row is empty and, in script mode, every entry has been processed; in
        /// wait mode the || stops before m_spawnData, which is null there.
        /// </summary>
        public bool Completed
        {
            get {
                for (int i = 0; i < 5; i++)
                {
                    if (m_characters[i].Count() > 0)
                        return false;
                }
                return waitMode || !(spawnedEnemies < m_spawnData.SpawnDelays.Count());
            }
        }

        public bool EnemyEscaped
        {
            get { return m_bEnemyEscaped; }
        }

        

        /// <summary>
        /// Must run before spawning: type-6 units take the ally manager and targets when built, so
        /// the pools are filled here rather than in the constructor. Script mode prebuilds one unit
        /// per entry; wait mode prebuilds ten of every type and seats a type-6 unit in each of rows
        /// 0 to 3 at once.
        /// </summary>
        public void SetAllyManager(Player.AllyManager manager, List<EnemyUnit> targets)
        {
            m_targets = targets;
            m_allyManager = manager;
            if (!waitMode)
            {
                for (int i = m_spawnData.SpawnDelays.Count(), j = 0; j < i; j++)
                {
                    int index = m_spawnData.Rows[j];
                    if (index < 0)
                    {
                        // A negative row means any row: the floor of a random value from 0 to 5.
                        // This is only the build row; Update picks the row again and calls
                        // ResetState at spawn time.
                        index = (int) Math.Floor(SceneRenderer.GetRand(0, 5));
                    }
                    SpawnAt(index, m_spawnData.UnitIDs[j], new Vector2());
                }
            }
            else
            {
                for (int j = 0; j < 10; j++)
                {
                    for (int i = 0; i < EnemyTypes; i++)
                    {
                        SpawnAt(0, i, new Vector2());
                    }
                }

                for (int i = 0; i < 4; i++)
                {
                    m_characters[i].Add(m_characterQueue[6][0]);
                    m_characterQueue[6].RemoveAt(0);
                    m_characters[i].Last().ResetState(i);
                    m_characters[i].Last().Initialize();
                }
            }
        }

        /// <summary>
        /// Detonates this row's shards lying between startPos and endPos inclusive. Each unit hit
        /// takes 100 × (1 − distance / 160), measured from the shard position offset by (0, 95); a
        /// unit 80 away takes 50. Hits are gathered per shard, so a unit near two detonated shards
        /// is damaged once for each.
        /// </summary>
        public void ActivateShards(int index, float startPos, float endPos)
        {
            float radius = 160;
            float damage = 100;

            shardRemoveList.Clear();
            unitsHitList.Clear();

            float totalScore = 0;

            Vector2 offset = new Vector2(0, 95.0f);

            int i = 0;
            
            foreach (ExplosiveShard shard in m_explosiveShards[index])
            {
                
                if (shard.Position.X >= startPos && shard.Position.X <= endPos)
                {
                    // The last argument starts at 0 and rises by 50 for each shard detonated in
                    // this call.
                    SoundManager.AddSoundToPlay(expl, 0.3f, 0f, i * 50);
                    i++;
                    // Twenty particles per shard, each with a random direction scaled by a random
                    // 50 to 200.
                    for (int j = 0; j < 20; j++)
                    {
                        float dir = SceneRenderer.GetRand(0, 6.2831855f);
                        ParticleManager.GetParticle().Initialize(particleImg, shard.Position, -1.0f,
                            (int)SceneRenderer.GetRand(300, 700),
                            SceneRenderer.GetRand(50, 200) * new Vector2((float)Math.Sin(dir),
                                                                         (float)Math.Cos(dir)), true,
                                                                         Color.Red, Color.White, 10.0f, 200, true,
                                                                         new Vector2(0, 0));
                    }
                    totalScore += shard.ScoreMod;
                    shardRemoveList.Add(shard);
                    // EnemiesInRange hands back its shared scratch list, so the units are copied
                    // into unitsHitList before another query can clear it.
                    foreach (EnemyUnit er in EnemiesInRange(shard.Position + offset, radius))
                    {
                        if (!unitsHitList.Contains(er))
                        {
                            unitsHitList.Add(er);
                        }
                    }
                }
                else if (shard.Position.X > 1500)
                {
                    // Shards outside the window that have moved past X 1500 are discarded too.
                    shardRemoveList.Add(shard);
                }

                // Runs for every shard, but the list is only filled for detonated ones;
                // EnemiesInRange keeps a strict < radius, so d stays above 0.
                foreach (EnemyUnit unit in unitsHitList)
                 {
                     float d = damage * (1 - (unit.Position - (shard.Position + offset)).Length() / radius);
                     float total = unit.Damage(0, d);
                     

                     PrototypeDefense.Game1.RegisterDamage(total);
                 }
                unitsHitList.Clear();
            }

            // Removal waits until after the loop because the row's list cannot change while
            // foreach walks it.
            foreach (ExplosiveShard shard in shardRemoveList)
            {
                m_explosiveShards[index].Remove(shard);
            }
        }

        /// <summary>
        /// Adds one unit of the given type, built for row index, to that type's pool; nothing is
        /// added once the pool holds 60.
        /// </summary>
        public void SpawnAt(int index, int type, Vector2 optionalPosition)
        {
            if (m_characterQueue[type].Count < 60)
            {
                switch (type)
                {
                    case 0:
                        m_characterQueue[type].Add(new CardboardCutout(index, this));
                        break;
                    case 1:
                        m_characterQueue[type].Add(new Snail(index, this));
                        break;

                    case 2:
                        m_characterQueue[type].Add(new SimpleAlien(index, this));
                        break;

                    case 3:
                        m_characterQueue[type].Add(new Bull(index, this));
                        break;

                    case 4:
                        m_characterQueue[type].Add(new HeavyArmor(index, this));
                        break;
                    case 5:
                        m_characterQueue[type].Add(new Slime(index, this));
                        break;
                    case 6:
                        m_characterQueue[type].Add(new SelfBomber(index, this, m_allyManager, m_targets));
                        break;
                    case 7:
                        m_characterQueue[type].Add(new BaddieSpawner(index, this));
                        break;
                    case 8:
                        m_characterQueue[type].Add(new BigAlien(index, this));
                        break;
                    case 9:
                        m_characterQueue[type].Add(new BigSlime(index, this));
                        // A big slime also stocks up to six small slimes in the type-5 pool,
                        // stopping at that pool's cap, so CreateSlime has units to hand out.
                        for (int i = 0; m_characterQueue[5].Count < 60 && i < 6; i++)
                        {
                            m_characterQueue[5].Add(new Slime(index, this));
                        }
                        break;
                    case 10:
                        m_characterQueue[type].Add(new FastSlime(index, this));
                        break;
                    case 11:
                        m_characterQueue[type].Add(new ElectroByter(index, this));
                        break;
                    case 12:
                        m_characterQueue[type].Add(new Dinosaur(index, this));
                        break;
                    case 13:
                        m_characterQueue[type].Add(new DigDoug(index, this));
                        break;
                }
            }
        }

        /// <summary>
        /// Reuses the front idle bullet; with the pool empty no bullet is made. Depth is (−1800 +
        /// row × 200) over DepthDivisor, so row 2 gives −1400 before the division.
        /// </summary>
        public void CreateBullet(int row, Vector2 pos)
        {
            if (m_bulletQueue.Count > 0)
            {
                m_bulletQueue[0].ResetState(row);
                m_bulletQueue[0].Position = pos;
                m_bulletQueue[0].Character.Depth = (-1800 + row * 200)/PrototypeDefense.Game1.DepthDivisor;
                // This defers adding to a row, because CreateBullet and CreateSlime can be called
                // while Update is enumerating the rows.
                m_lPendingUnits.Add(m_bulletQueue[0]);
                m_bulletQueue.RemoveAt(0);
            }
        }

        /// <summary>
        /// Reuses the front idle type-5 unit at pos; with that pool empty nothing appears.
        /// </summary>
        public void CreateSlime(int row, Vector2 pos)
        {
            if (m_characterQueue[5].Count > 0)
            {
                m_characterQueue[5][0].ResetState(row);
                m_characterQueue[5][0].Initialize();
                m_characterQueue[5][0].Position = pos;
                m_lPendingUnits.Add(m_characterQueue[5][0]);
                m_characterQueue[5].RemoveAt(0);
            }
        }
        /// <summary>
        /// spawnTimer keeps only the overshoot past each delay; totalSpawnTimer is script time
        /// since the start and drives icon positions.
        /// </summary>
        int spawnTimer = 0;
        int totalSpawnTimer = 0;

        public void Update(TimeTracker gameTime)
        {
            // Cleared before any unit updates, so only units pushed during this frame's updates
            // are added at the end.
            m_lPendingUnits.Clear();
            if (!waitMode)
            {
                spawnTimer += gameTime.ElapsedMilli;
                totalSpawnTimer += gameTime.ElapsedMilli;
                
                if (spawnTimer > m_iNextSpawnTime &&
                (spawnedEnemies < m_spawnData.SpawnDelays.Count()))
                {
                    // Subtracting instead of zeroing carries the overshoot: with a 1000 ms delay
                    // and spawnTimer at 1016, the next wait already has 16 ms counted. At most one
                    // entry spawns per frame.
                    spawnTimer -= m_iNextSpawnTime;
                    int index = m_spawnData.Rows[spawnedEnemies];
                    if (index < 0)
                    {
                        index = (int) Math.Floor(SceneRenderer.GetRand(0, 5));
                    }
                    int type = m_spawnData.UnitIDs[spawnedEnemies];
                    // An empty pool for this type skips the unit, but the entry is still counted
                    // below.
                    if (m_characterQueue[type].Count > 0)
                    {
                        m_characters[index].Add(m_characterQueue[type][0]);
                        m_characterQueue[type].RemoveAt(0);
                        m_characters[index].Last().ResetState(index);
                        m_characters[index].Last().Initialize();
                    }
                    spawnedEnemies++;

                    if (spawnedEnemies < m_spawnData.SpawnDelays.Count())
                    {
                        m_iNextSpawnTime = m_spawnData.SpawnDelays[spawnedEnemies];
                    }

                    // Spreads relative depth over the row in list order: four units get 0, 0.25,
                    // 0.5 and 0.75.
                    for (int i = 0; i < m_characters[index].Count; i++)
                    {
                        m_characters[index][i].SetRelativeDepth((float) i/(float) m_characters[index].Count);
                    }
                }
            }
            // Holds at most one unit per row per frame: if several are removable, the last one
            // found is removed now and the rest on later frames.
            EnemyUnit unitToRemove = null;
            for (int i = 0; i < 5; i++)
            {
                List<EnemyUnit> row = m_characters[i];
                foreach (EnemyUnit unit in row)
                {
                    if (m_rateManager != null)
                        unit.SetResized(m_rateManager.GetScale());
                    unit.Update(gameTime, m_allyManager, i);
                    if (unit.Removeable)
                        unitToRemove = unit;

                    // Bullets are excluded, so only real enemies reaching X below 0 count as
                    // escaped.
                    if (unit.Position.X < 0 && !(unit is BulletEnemy))
                    {
                        m_bEnemyEscaped = true;
                    }
                }
                if (unitToRemove != null)
                {
                    row.Remove(unitToRemove);
                    // Types 0 to 13 go back to their pool and −1 to the bullet pool; any other
                    // value leaves the unit out of every list.
                    if (unitToRemove.Type() >= 0 && unitToRemove.Type() < EnemyTypes)
                    {
                        m_characterQueue[unitToRemove.Type()].Add(unitToRemove);
                    }
                    else if (unitToRemove.Type() == -1)
                    {
                        m_bulletQueue.Add(unitToRemove);
                    }
                    unitToRemove = null;
                }
                shardRemoveList.Clear();
                foreach (ExplosiveShard shard in m_explosiveShards[i])
                {
                    // A shard whose owner has died is dropped without being updated.
                    if (shard.Owner != null && !shard.Owner.Alive)
                    {
                        shardRemoveList.Add(shard);
                        continue;
                    }
                    shard.Update(gameTime);
                    // An unattached shard sticks to the nearest enemy ahead of it that does not
                    // dodge high, once within 20 px; GetFrontEnemy only returns units with X above
                    // the shard's, so the gap is more than 0 and at most 20.
                    EnemyUnit enm = GetFrontEnemy(i, shard.Position.X, false);
                    if (enm != null && shard.Owner == null && enm.Position.X - shard.Position.X <= 20)
                    {
                        shard.Attach(enm);
                    }

                }
                foreach (ExplosiveShard shard in shardRemoveList)
                {
                    m_explosiveShards[i].Remove(shard);
                }
            }

            // Wait mode keeps rows 0 to 3 stocked: an empty row gets a fresh type-6 unit from the
            // pool.
            if (waitMode)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (m_characters[i].Count == 0)
                    {
                        m_characters[i].Add(m_characterQueue[6][0]);
                        m_characterQueue[6].RemoveAt(0);
                        m_characters[i].Last().ResetState(i);
                        m_characters[i].Last().Initialize();
                        
                        for (int j = 0; j < m_characters[i].Count; j++)
                        {
                            for (int k = 0; k < m_characters[i].Count; k++)
                            {
                                m_characters[i][k].SetRelativeDepth((float)k / (float)m_characters[i].Count);
                            }
                        }
                    }
                } 
            }
            

            // Pending units join the row named by their Row property, after every row has finished
            // being enumerated.
            foreach (EnemyUnit unit in m_lPendingUnits)
            {
                m_characters[unit.Row].Add(unit);
            }

            // Icon X is 550 + (SpawnTime − elapsed) / 5, moving left one pixel per 5 ms. Past 550
            // an icon of type above 1 fades over 50 px, so alpha is 0.5 at X 525; at or below 500,
            // or for types 0 and 1, it turns invisible and startIndex moves up to it. The loop
            // stops at the first icon at X 1300 or more, which relies on entries being in
            // spawn-time order.
            for (int i = startIndex; m_spawnData != null && i < m_spawnData.SpawnDelays.Count; i++)
            {
                m_upcomingIcons[i].Position = new Vector2(550 + (m_spawnData.SpawnTimes[i] - totalSpawnTimer)/5f, 530);
                if (m_upcomingIcons[i].Position.X < 550)
                {
                    if (m_upcomingIcons[i].Position.X > 500 && m_spawnData.UnitIDs[i] > 1)
                    {
                        m_upcomingIcons[i].Alpha = 1-((550 - m_upcomingIcons[i].Position.X)/50);
                    }
                    else
                    {
                        startIndex = i;
                        m_upcomingIcons[i].Alpha = 0;
                    }
                }
                if (m_upcomingIcons[i].Position.X >= 1300)
                {
                    break;
                }
            }

        }

        /// <summary>
        /// Draws the bar, then icons, units and shards in that order; Fail hides only the bar and
        /// icons.
        /// </summary>
        public void Draw(TimeTracker gameTime)
        {
            if (!failed)
            {
                upcomingBar.Draw(gameTime);
                for (int i = startIndex; m_spawnData != null && i < m_spawnData.SpawnDelays.Count; i++)
                {
                    // Icons at X 1300 or more are not drawn, matching where Update stops moving
                    // them.
                    if (m_upcomingIcons[i].Position.X >= 1300)
                    {
                        break;
                    }
                    m_upcomingIcons[i].Draw(gameTime);
                }
            }
            
            foreach (List<EnemyUnit> row in m_characters)
            {
                foreach (EnemyUnit unit in row)
                {
                    unit.Draw(gameTime);
                }
            }

            foreach (List<ExplosiveShard> row in m_explosiveShards)
            {
                foreach (ExplosiveShard shard in row)
                {
                    shard.Draw(gameTime);
                }
            }
        }

        /// <summary>
        /// Finds the nearest live, touchable enemy in the row ahead of startPos. Units that dodge
        /// high are skipped unless includeLow is set. Returns null when there is none.
        /// </summary>
        public EnemyUnit GetFrontEnemy(int row,float startPos, bool includeLow)
        {
            EnemyUnit retval = null;
            foreach (EnemyUnit unit in m_characters[row])
            {
                if (unit.Alive &&
                     !unit.Untouchable() &&
                    unit.Position.X > startPos)
                {
                    if (includeLow || !unit.DodgesHigh())
                    {
                        // Strict > keeps the earlier unit in the list when two share the lowest X.
                        if (retval == null || retval.Position.X > unit.Position.X)
                        {
                            retval = unit;
                        }
                    }
                }

            }

            return retval;
        }

        /// <summary>
        /// Returns the row's own list, not a copy, so it changes as units spawn and are removed.
        /// </summary>
        public List<EnemyUnit> AllEnemies(int row)
        {
            return m_characters[row];
        }

        /// <summary>
        /// Collects live units from all five rows whose distance to pos is strictly under radius;
        /// the result is the shared unitsRange list, emptied again on the next call.
        /// </summary>
        public List<EnemyUnit> EnemiesInRange(Vector2 pos, float radius)
        {
            unitsRange.Clear();
            for (int i = 0; i < 5; i++)
            {
                foreach (EnemyUnit unit in m_characters[i])
                {
                    if (unit.Alive)
                    {
                        if ((unit.Position - pos).Length() < radius)
                        {
                            unitsRange.Add(unit);
                        }
                    }
                }
            }
            
            return unitsRange;
        }
    }
}
