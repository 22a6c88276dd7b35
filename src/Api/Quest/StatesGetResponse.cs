/*
 * Serves as the reply of StatesGetParam, holding quest progress and stage progress as two separate
 * arrays.
 */
using App.Api.Base;
using App.Api.DomainModel;

namespace App.Api.Quest
{
    public sealed class StatesGetResponse : ResponseBase
    {

      public QuestStateInfo[] quest_state_infos;

      public StageStateInfo[] stage_state_infos;
    }
}
