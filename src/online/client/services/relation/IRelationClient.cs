/*
 * Declares a relation client with the same shape as the invitation client. Start seeds it from a
 * get-all response, the requests add, remove or refresh relations of a type, and the On... methods
 * apply pushed changes and limits. Readers return relations per type, by id, or all of them in
 * nested dictionaries.
 */
using System;
using System.Collections.Generic;
using online.client.bootstrap;
using online.common.services.relation;

namespace online.client.services.relation
{
    public interface IRelationClient
    {
        void Start(RelationGetAllResponse response);

        [Obsolete("Use RefreshAllOfType instead. To be removed.")]
        IServiceRequest<RelationGetAllTypeResponse> GetAllType(long relationTypeId);

        IServiceRequest<RelationGetAllTypeResponse> RefreshAllOfType(long relationTypeId);

        IServiceRequest<RelationAddResponse> Add(long destUserId, long relationTypeId);

        /// <summary>
        /// Takes only the relation id, whereas Add needs a destination user and a type.
        /// </summary>
        IServiceRequest<RelationRemoveResponse> Remove(long id);

        void OnRelationReceived(RelationDTO relation);

        void OnRelationRemoved(RelationDTO relation);

        void OnRelationLimitChanged(long relationTypeId, long limit);

        RelationDTO[] GetRelations(long relationTypeId);

        Dictionary<long, Dictionary<long, RelationDTO>> GetAllRelations();

        RelationDTO GetRelation(long relationId);

        long GetRelationLimit(long relationTypeId);
    }
}
