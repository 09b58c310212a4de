/*
 * Picks the engine group to preselect from saved engine settings: each saved engine's Uuid is
 * looked up among all engines, unknown ones are dropped, and their distinct group ids are
 * collected. A group id is returned only when exactly one remains and it is among the available
 * groups; otherwise the result is AllGroupsId.
 */
using Tortalia_JSONclasses;
using RentaZo.Tortalia.src.Models;
using System.Collections.Generic;
using System.Linq;

namespace DraviRio
{
    public static class TortaliaMTGroupResolver
    {
        /// <summary>
        /// Sentinel for no single group, the same -1 the service helper treats as having no group
        /// filter.
        /// </summary>
        public const int AllGroupsId = -1;

        public static int ResolveGroupId(
            List<EngineGroup> availableGroups,
            List<EngineModel> savedEngines,
            List<Engine> allEngines)
        {
            List<int> resolvedGroupIds = savedEngines
                .Select(savedEngine => allEngines.FirstOrDefault(engine => engine.uuid == savedEngine.Uuid))
                .Where(engine => engine != null)
                .Select(engine => engine.group_id)
                .Distinct()
                .ToList();

            // An empty saved list, engines in several groups, or only unknown uuids all lead to
            // AllGroupsId.
            if (resolvedGroupIds.Count == 1)
            {
                int resolvedGroupId = resolvedGroupIds[0];
                if (availableGroups.Any(group => group.id == resolvedGroupId))
                {
                    return resolvedGroupId;
                }
            }

            return AllGroupsId;
        }

        public static bool EngineStillExistsAnywhere(string uuid, List<Engine> allEngines)
        {
            return allEngines.Any(engine => engine.uuid == uuid);
        }
    }
}
