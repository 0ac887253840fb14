/*
 * Runs one player's defensive line: a 5-by-5 grid of AllyUnits indexed [row, column], plus four
 * Weapon objects. Columns 0 to 3 each hold one weapon's units, and column 4 holds an optional
 * armor row. SetWeapons builds both from a weapon list, and SetEnemyManager hands the enemy
 * manager to the weapons. Each frame HandleInput turns a hit on a new beat mark into AttackAction,
 * which sets unit animations and fires the chosen weapon once per row. Update resizes and updates
 * units and weapons, drops dead units and re-files units that changed lanes, while Shift reassigns
 * lanes so the rows with the most advanced enemies are covered first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Weapons;
using Microsoft.Xna.Framework;
using Enemies;
using Rates;
using Screens;
using Microsoft.Xna.Framework.Input;

namespace Player
{
    //denotes one line of characters
    //manages everything for 1 player...this is over-complicated and has too much going on.
    public class AllyManager
    {
        /// <summary>
        /// Indexed [row, column]; a null slot is empty or held a dead unit that Update removed.
        /// </summary>
        private AllyUnit[,] m_units;
        private AllyControlManager m_control;
        private EnemyManager m_enemyManager;
        /// <summary>
        /// Weapon column chosen by the last input, or -1 once AttackAction has used it.
        /// </summary>
        private int m_iAttackIndex;
        private Weapon[] m_weapons;
        /// <summary>
        /// Count of consecutive beat marks with input; reset to 0 on a missed mark and capped at 10
        /// in AttackAction.
        /// </summary>
        private int m_iCombo;
        /// <summary>
        /// Scratch lists for Shift, cleared at the start of each call.
        /// </summary>
        private List<int> shiftPriorityList;
        private List<int> shiftWeaponCounts;
        private List<int> shiftUnitIndexes;
        /// <summary>
        /// Shared result list returned by AlliesInRange and GetRowUnits. Each call clears it, so a
        /// caller's earlier result is overwritten.
        /// </summary>
        private List<AllyUnit> unitsInRange;
        /// <summary>
        /// Timer value of the last beat mark handled, so each mark is handled once.
        /// </summary>
        private int m_iLastTimer;
        /// <summary>
        /// When true, each weapon has a single unit on the diagonal [i, i] instead of a full
        /// column.
        /// </summary>
        private bool m_bOneRowOneCol;
        private bool m_bCanShift;


        public AllyManager(AllyControlManager control, bool onePerRowCol, bool shift)
        {
            m_bCanShift = shift;
            m_bOneRowOneCol = onePerRowCol;
            m_iLastTimer = 0;
            shiftPriorityList = new List<int>(5);
            shiftWeaponCounts = new List<int>(5);
            shiftUnitIndexes = new List<int>(5);
            unitsInRange = new List<AllyUnit>(20);
            m_iCombo = 0;
            m_iAttackIndex = -1;
            m_control = control;
            m_units = new AllyUnit[5, 5];
        }

        public void SetRateManager(RateManager manager)
        {
            m_control.SetRateManager(manager);
        }

        public void SetEnemyManager(EnemyManager e)
        {
            m_enemyManager = e;
            // Weapons already built get the new manager; weapons built later take it from
            // m_enemyManager in SetWeapons.
            if (m_weapons != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    if (m_weapons[i] != null)
                    {
                        m_weapons[i].SetEnemyManager(e);
                    }
                }
            }
        }


        public void CreateUnits(int i, float health, string outfit, int armor)
        {
            // The diagonal unit copies its X from [0, 0]. SetWeapons passes i from 0 upward, so
            // [0, 0] exists before any other diagonal unit needs it.
            if (m_bOneRowOneCol)
            {
                m_units[i, i] = new AllyUnit(i, i, health, outfit, armor);
                m_units[i, i].Position = new Vector2(m_units[0, 0].Position.X, m_units[i, i].Position.Y);
            }
            else
            {
                for (int row = 0; row < 5; row++)
                {
                    m_units[row, i] = new AllyUnit(row, i, health, outfit, armor);
                }
            }
        }


        public void SetWeapons(List<WeaponTypes> weapons, int armor)
        {
            // Expects at least four entries in weapons. Entry i picks both the Weapon in slot i
            // and the outfit of the units in column i, each created with 100 health.
            m_weapons = new Weapon[4];
            for (int i = 0; i < 4; i++)
            {
                int armorToGive = 0;
                // Armor above 2 goes only to the units of weapon column 3. Armor 1 or 2 instead
                // fills column 4 with a row of 100-health units in one of two outfits.
                if (armor > 2 && i == 3)
                {
                    armorToGive = armor;
                }
                switch (weapons[i])
                {
                    case WeaponTypes.WEAP_LASER:
                        m_weapons[i] = new LaserWeapon(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/allies/laser/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_MEDIC:
                        m_weapons[i] = new MedicWeapon(this, m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/allies/medic/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_LIGHTNING:
                        m_weapons[i] = new EnergyChain(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/allies/electric/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_MORTAR:
                        m_weapons[i] = new MortarWeapon(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/allies/mortar/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_EXPLOSIVE:
                        m_weapons[i] = new ExplosiveActivator(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/allies/rocker/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_FIRE:
                        m_weapons[i] = new PetrolWeapon(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/allies/pyro/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_PUNCTURE:
                        m_weapons[i] = new PierceLaser(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/allies/redlaser/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_PUSH:
                        m_weapons[i] = new PushWeapon(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/allies/physcic/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_STICKY:
                        m_weapons[i] = new StickyWeapon(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/allies/pizza/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_CHARGER:
                        m_weapons[i] = new ChargerWeapon(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/enemies/alien/outfit", armorToGive);
                        break;
                    case WeaponTypes.WEAP_BLIND:
                        m_weapons[i] = new BlindWeapon(m_enemyManager, i);
                        CreateUnits(i, 100f, "outfits/enemies/bomber/outfit", armorToGive);
                        break;
                }
            }

            if (armor == 1)
            {
                for (int i = 0; i < 5; i++)
                {
                    m_units[i, 4] = new AllyUnit(i, 4, 100f, "outfits/enemies/cardboard/outfit", armor);
                }
            }
            else if (armor == 2)
            {
                for (int i = 0; i < 5; i++)
                {
                    m_units[i, 4] = new AllyUnit(i, 4, 100f, "outfits/others/bombrow/outfit", armor);
                }
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            // Weapons draw before units, and units draw row by row.
            for (int i = 0; i < 4; i++)
            {
                m_weapons[i].Draw(gameTime);
            }
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (m_units[i, j] != null)
                    {
                        m_units[i, j].Draw(gameTime);
                    }
                }
            }
        }

        public void Shift()
        {
            // Shift works in three passes: rank rows by their front enemy, count living units per
            // weapon column, then send each column's units to the best-ranked rows.
            shiftPriorityList.Clear();
            shiftWeaponCounts.Clear();
            shiftUnitIndexes.Clear();

            //figure out line priority
            for (int i = 0; i < 5; i++)
            {
                // Insertion sort with row 0 starting the list. A later row with an enemy goes
                // before the first listed row that has no enemy or whose enemy has a larger X. For
                // example, a row 0 enemy at X 800, a row 1 enemy at 600 and none in row 2 give [1,
                // 0, 2].
                if (i == 0)
                {
                    shiftPriorityList.Add(i);
                }
                else
                {
                    EnemyUnit thisEnemy = m_enemyManager.GetFrontEnemy(i, 0f, true);
                    if (thisEnemy != null)
                    {
                        for (int j = 0; j < i; j++)
                        {
                            EnemyUnit other = m_enemyManager.GetFrontEnemy(shiftPriorityList[j], 0f, true);
                            if (other == null || thisEnemy.Position.X < other.Position.X)
                            {
                                shiftPriorityList.Insert(j, i);
                                break;
                            }
                        }
                    }
                    // A row not inserted above is appended, so every row appears exactly once.
                    if (shiftPriorityList.Count < i + 1)
                    {
                        shiftPriorityList.Add(i);
                    }
                }
            }

            //how many weapons of each type
            for (int i = 0; i < 4; i++)
            {
                shiftWeaponCounts.Add(0);
                shiftUnitIndexes.Add(0);
                for (int j = 0; j < 5; j++)
                {
                    // Only living units count, so a column with dead members covers fewer rows.
                    if (m_units[j, i] != null && m_units[j, i].Alive)
                    {
                        shiftWeaponCounts[i]++;
                    }
                }
            }

            //apply priority
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Row i gets a unit from column j when its rank is within that column's living
                    // count, so with 3 living units the top three ranked rows get one each. Units
                    // are taken top to bottom, skipping empty or dead slots; the count ensures
                    // enough are found.
                    if (1 + shiftPriorityList.IndexOf(i) <= shiftWeaponCounts[j])
                    {
                        while (m_units[shiftUnitIndexes[j], j] == null || !m_units[shiftUnitIndexes[j], j].Alive)
                        {
                            shiftUnitIndexes[j]++;
                        }
                        // The grid is not rearranged here; Update later re-files a unit whose
                        // VerticalPosition no longer matches its grid row.
                        m_units[shiftUnitIndexes[j], j].MoveTo(i);
                        shiftUnitIndexes[j]++;
                    }
                }
            }
        }

        public void ResetAnims()
        {
            // Only weapon columns 0 to 3 are reset; the armor column keeps its animation.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (m_units[j, i] != null)
                    {
                        m_units[j, i].Action(0);
                    }
                }
            }
        }

        public void Update(TimeTracker gameTime)
        {
            // Every unit in a weapon column is resized to the control manager's scale, and a
            // column with no units left disables its weapon.
            float scale = m_control.GetManager().GetScale();
            for (int i = 0; i < 4; i++)
            {
                bool foundSomeone = false;
                for (int j = 0; j < 5; j++)
                {
                    if (m_units[j, i] != null)
                    {
                        foundSomeone = true;
                        m_units[j, i].SetResized(scale);
                    }
                }
                if (!foundSomeone)
                {
                    m_weapons[i].Disable();
                }
            }
            for (int i = 0; i < 4; i++)
            {
                m_weapons[i].Update(gameTime);
                // When a weapon reports RevertAnim, the units in its column go back to action 0.
                if (m_weapons[i].RevertAnim())
                {
                    for (int j = 0; j < 5; j++)
                    {
                        if (m_units[j, i] != null) m_units[j, i].Action(0);
                    }
                }
            }

            bool needToFix = false;
            // Every unit, armor column included, is updated. A unit whose VerticalPosition differs
            // from its grid row flags a rebuild, and a dead unit is cleared after its last Update.
            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    if (m_units[i, j] != null)
                    {
                        m_units[i, j].Update(gameTime);
                        if (i != m_units[i, j].VerticalPosition)
                        {
                            needToFix = true;
                        }
                        if (!m_units[i, j].Alive)
                        {
                            m_units[i, j] = null;
                        }
                    }
                }
            }
            if (needToFix)
            {
                // The rebuild files each weapon-column unit under its VerticalPosition in the same
                // column and copies the armor column unchanged.
                AllyUnit[,] newCharacters = new AllyUnit[5, 5];
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (m_units[i, j] != null)
                        {
                            newCharacters[m_units[i, j].VerticalPosition, j] = m_units[i, j];
                        }
                    }
                    newCharacters[i, 4] = m_units[i, 4];
                }
                m_units = newCharacters;
            }
        }

        public void HandleInput(TimeTracker gameTime)
        {
            // Once JustCycled records the current timer, a beat mark for that same timer value is
            // not handled below.
            if (m_control.JustCycled)
            {
                if (m_control.GetManager().CurTimer != m_iLastTimer)
                {
                    m_iLastTimer = m_control.GetManager().CurTimer;
                }
            }
            // On a new beat mark, input this cycle fires the chosen weapon and raises the combo,
            // while a mark without input resets the combo to 0.
            if (m_control.GetManager().IsJustMarked() && m_control.GetManager().CurTimer != m_iLastTimer)
            {
                m_iLastTimer = m_control.GetManager().CurTimer;
                if (m_control.GotInputThisCycle)
                {
                    m_iAttackIndex = m_control.InputThisCycle;
                    m_control.SpawnParticleHit(m_iAttackIndex);
                    m_iCombo++;
                    AttackAction();
                }
                else
                {
                    m_iCombo = 0;
                }   
            }
            // Shift is bound to Space, to the whammy on Xbox and Xbox omni controllers, to left
            // shoulder on the Xbox drum, and to shoulders or triggers on controller type 2, read
            // from the active menu index's controller.
            if (m_bCanShift)
            {
                if (ControlManager.KeyPressed(Keys.Space) || ((ControlManager.ControllerType() == ControllerTypes.CONT_XBOX || ControlManager.ControllerType() == ControllerTypes.CONT_XBOXOMNI) && ControlManager.WhammyHit(ControlManager.ActiveMenuIndex))
                    || (ControlManager.ControllerType() == ControllerTypes.CONT_XBOXDRUM && ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.LeftShoulder))
                    || (ControlManager.ControllerType() == 2 && (ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.LeftShoulder)
                    || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.RightShoulder) || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.LeftTrigger)
                    || ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.RightTrigger))))
                {
                    Shift();
                }
            }
        }

        public void AttackAction()
        {
            float multi = m_control.LastDistToCenter / m_control.GetManager().ForgivenessTime;
            if (m_iAttackIndex < 0)
            {
                //nothing
            }
            else
            {
                int weapIndex = m_iAttackIndex;
                // The index is cleared before firing, so one input fires once.
                m_iAttackIndex = -1;
                for (int i = 0; i < 5; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        if (m_units[i, j] != null)
                        {
                            // Columns before the firing one get action 0, the firing column gets
                            // action 2 and later columns get action 1.
                            if (j < weapIndex)
                            {
                                m_units[i, j].Action(0);
                            }
                            if (j == weapIndex)
                            {
                                m_units[i, j].Action(2);
                            }
                            if (j > weapIndex)
                            {
                                m_units[i, j].Action(1);
                            }
                        }
                    }
                    // Each row with a unit in the firing column fires once, from 50 units above
                    // that unit, passing the unit's own Y as the ground level.
                    if (m_units[i, weapIndex] != null)
                    {
                        Vector2 characterPos = m_units[i, weapIndex].Position - new Vector2(0f, 50f);
                        if (m_iCombo > 10)
                        {
                            m_iCombo = 10;
                        }
                        // Works out to 0.25 per combo step, from 0.25 at combo 1 up to 2.5 at the
                        // cap of 10, then multiplied by LastDistToCenter as Fire's last argument.
                        float strengthMod = (1f + 0.25f * m_iCombo) - 1f;

                        m_weapons[weapIndex].Fire(m_units[i, weapIndex], characterPos, characterPos.Y + 50f, i, 0f, strengthMod * m_control.LastDistToCenter);
                    }
                }
            }
        }

        /// <summary>
        /// The scan of the given row (lane) runs from the armor column down, returning the first
        /// unit left of startPos.
        /// </summary>
        public AllyUnit GetFrontUnit(int row, float startPos)
        {
            // Returns null when no unit in the row is left of startPos; SelfBomber uses this to
            // find the ally it walks into.
            for (int i = 4; i >= 0; i--)
            {
                if (m_units[row, i] != null && m_units[row, i].Position.X < startPos)
                {
                    return m_units[row, i];
                }
            }
            return null;
        }

        /// <summary>
        /// Checks all 25 slots, armor column included, with distance strictly below radius; the
        /// returned list is reused by the next AlliesInRange or GetRowUnits call.
        /// </summary>
        public List<AllyUnit> AlliesInRange(Vector2 pos, float radius)
        {
            unitsInRange.Clear();

            for (int i = 0; i < 5; i++)
            {
                for (int j = 0; j < 5; j++)
                {
                    AllyUnit unit = m_units[i, j];
                    if (unit != null)
                    {
                        if ((unit.Position - pos).Length() < radius)
                        {
                            unitsInRange.Add(unit);
                        }
                    }
                }
            }

            return unitsInRange;
        }

        /// <summary>
        /// Returns the row's units from column 0 to 4 in the same shared list AlliesInRange uses.
        /// </summary>
        public List<AllyUnit> GetRowUnits(int row)
        {
            unitsInRange.Clear();
            for (int i = 0; i < 5; i++)
            {
                if (m_units[row, i] != null)
                {
                    unitsInRange.Add(m_units[row, i]);
                }
            }
            return unitsInRange;
        }

        /// <summary>
        /// Returns the array itself, not a copy.
        /// </summary>
        public Weapon[] Weapons { get { return m_weapons; } }
    }
}
