/*
 * Holds the player's progress and three upgradeable stats (power, reward, stamina) in an asset,
 * and rebuilds each stat's cost and value from its saved level. initialize first sets base values
 * from a saved progression type, then reads each saved level and derives cost and value from it.
 * levelUp and upgradeStat only raise and save a level, so derived fields stay unchanged until
 * initialize runs again. Fields initialize never sets, such as baseXp and the multipliers, keep
 * the asset's serialized values.
 */
using UnityEngine;
using System;


[CreateAssetMenu(fileName = "gameStats", menuName = "Variables/gameConfig", order = 1)]
public class gameStats : ScriptableObject
{   
    [Space(5)]
    [Header("Progress")]
    [Space(5)]
    public int level;
    public double gem, money;
    public float highScore;
    public double xp, baseXp;
    /// <summary>
    /// Per-level growth factor for xp, used as the base of a power in initialize; the slider limits
    /// only inspector edits to 1.01–1.15.
    /// </summary>
    [Range(1.01f,1.15f)]
    public float xpIncMultiplier;

    [Space(5)]
    [Header("Power")]
    [Space(5)]
    public int powerLevel;
    /// <summary>
    /// initialize overwrites these bases and increments for progression types 0–2; for any other
    /// saved type they keep their serialized values.
    /// </summary>
    public double basePowerCost, basePower , increasePowerBy;
    public double powerCost ,power;
    [Range(1.01f,1.15f)]
    public float powerCostMultiplier;

    [Space(5)]
    [Header("Reward")]
    [Space(5)]
    public int rewardLevel;
    public double baseRewardCost, baseReward, increaseRewardBy;
    public double rewardCost, reward;
    [Range(1.01f,1.15f)]
    public float rewardCostMultiplier;

    [Space(5)]
    [Header("Bonus")]
    [Space(5)]
    public int staminaLevel;
    public double baseStaminaCost, baseStamina, increaseStaminaBy;
    public double staminaCost, stamina;
    [Range(1.01f,1.15f)]
    public float staminaCostMultiplier; 

    public void initialize()
    {
        // A missing key means type 0. A type outside 0–2 matches no case, yet later takes the
        // compounding branch, since only 2 selects linear growth.
        var progressionType = ES2.Exists("configID?tag=upgradeProgression") ? ES2.Load<int>("configID?tag=upgradeProgression") : 0;

        switch(progressionType)
        {
            case 0: //normal progression (exponential)
                this.basePowerCost = 1000f;
                this.basePower = 0.5f;
                this.increasePowerBy = 10f;

                this.baseRewardCost = 1000f;
                this.baseReward = 0.5f;
                this.increaseRewardBy = 10f;

                this.baseStaminaCost = 1000f;
                this.baseStamina = 10f;
                this.increaseStaminaBy = 10f;
                Debug.Log("loaded config normal");
            break;
            
            case 1: //balanced progression (exponential)
                this.basePowerCost = 1000f;
                this.basePower = 0.5f;
                this.increasePowerBy = 2f;

                this.baseRewardCost = 1000f;
                this.baseReward = 1f;
                this.increaseRewardBy = 2f;

                this.baseStaminaCost = 1000f;
                this.baseStamina = 10f;
                this.increaseStaminaBy = 10f;
                Debug.Log("loaded config balanced");
            break;
            
            case 2: //linear progression (additive)
                this.basePowerCost = 1000f;
                this.basePower = 0f;
                this.increasePowerBy = 0.5f;

                this.baseRewardCost = 1000f;
                this.baseReward = 0.5f;
                this.increaseRewardBy = 0.15f;

                this.baseStaminaCost = 1000f;
                this.baseStamina = 10f;
                this.increaseStaminaBy = 1.25f;
                Debug.Log("loaded config linear");
            break;
        }  

        if(ES2.Exists("level"))
        {
            this.level = ES2.Load<int>("level");
            // Example: baseXp 100, xpIncMultiplier 1.1 and saved level 2 give 100 × 1.1^3 = 133.1.
            this.xp = baseXp * Math.Pow(xpIncMultiplier, (level + 1));
        }
        else
        {
            this.level = 1;
            this.xp = baseXp;
        }

        this.gem = ES2.Exists("gem") ? ES2.Load<double>("gem") : 0;
        // New players start with 250 money and no gems; saved values are used as read, with no
        // range check.
        this.money = ES2.Exists("money") ? ES2.Load<double>("money") : 250;
        this.highScore = ES2.Exists("highScore") ? ES2.Load<float>("highScore") : 0f;

        if(ES2.Exists("power"))
        {
            this.powerLevel = ES2.Load<int>("power?tag=level");
            // Cost grows geometrically with exponent powerLevel + 1; multiplier 1.05 at level 1
            // gives 1000 × 1.1025 = 1102.5.
            this.powerCost = basePowerCost * Math.Pow(powerCostMultiplier, powerLevel + 1);

            // Types other than 2 compound increasePowerBy percent per level, so type 0 at level 2
            // goes 0.5 → 0.55 → 0.605. Type 2 adds it per level, so level 3 gives 0 + 0.5 × 3 =
            // 1.5.
            if(progressionType != 2)
            {
                this.power = basePower;
                for(int i = 0; i < powerLevel; i++)
                {
                    power += (power / 100f) * increasePowerBy;
                }
            }
            else
                power = basePower + (increasePowerBy * powerLevel);
        }
        else
        {
            // With no saved entry the stat starts at level 1 at exactly its base value and base
            // cost, with no growth step applied.
            this.powerLevel = 1;
            this.power = basePower;
            this.powerCost = basePowerCost;
        }
        
        if(ES2.Exists("reward"))
        {
            // Reward uses the same rules as power with its own constants; type 1 at level 1 gives
            // 1 × 1.02 = 1.02.
            this.rewardLevel = ES2.Load<int>("reward?tag=level");
            this.rewardCost = baseRewardCost * Math.Pow(rewardCostMultiplier, (rewardLevel + 1));

            if(progressionType != 2)
            {
                this.reward = baseReward;
                for(int i = 0; i < rewardLevel; i++)
                {
                    reward += (reward / 100f) * increaseRewardBy;
                }
            }
            else
                this.reward = baseReward + (increaseRewardBy * rewardLevel);
        }
        else
        {
            this.rewardLevel = 1;
            this.reward = baseReward;
            this.rewardCost = baseRewardCost;
        }

        if(ES2.Exists("stamina"))
        {
            // Type 2 stamina at level 4 gives 10 + 4 × 1.25 = 15.
            this.staminaLevel = ES2.Load<int>("stamina?tag=level");
            this.staminaCost = baseStaminaCost * Math.Pow(staminaCostMultiplier, (staminaLevel + 1));

            if(progressionType != 2)
            {
                this.stamina = baseStamina;
                for(int i = 0; i < staminaLevel; i++)
                {
                    stamina += (stamina / 100f) * increaseStaminaBy;
                }
            }
            else
                this.stamina = this.baseStamina + (staminaLevel * increaseStaminaBy);
        }
        else
        {
            this.staminaLevel = 1;
            this.stamina = baseStamina;
            this.staminaCost = baseStaminaCost;
        }
    }

    public void levelUp()
    {
        level++;
        ES2.Save(level, "level");
    }

    /// <summary>
    /// 1 is power, 2 reward, 3 stamina; any other index does nothing.
    /// </summary>
    public void upgradeStat(int statIndex)
    {
        switch(statIndex)
        {
            case 1:
            powerLevel++;
            ES2.Save(powerLevel, "power?tag=level");
            break;
            case 2:
            rewardLevel++;
            ES2.Save(rewardLevel, "reward?tag=level");
            break;
            case 3:
            staminaLevel++;
            ES2.Save(staminaLevel, "stamina?tag=level");
            break;
        }
    }




}
