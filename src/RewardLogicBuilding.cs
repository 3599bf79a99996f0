/*
 * Base reward component with an overridable no-op Launch, plus building and quest subclasses; the
 * quest one references a target QuestBuilding.
 */
using UnityEngine;

public class RewardLogicBase : MonoBehaviour
{
    public virtual void Launch()
    {

    }
}
public class RewardLogicBuilding : RewardLogicBase
{
    void Start()
    {

    }

    void Update()
    {

    }
}
public class RewardLogicQuest : RewardLogicBase
{
    public QuestBuilding TargetQuestBuilding;

    public override void Launch()
    {
        if (TargetQuestBuilding != null)
        {
		}
    }
}
