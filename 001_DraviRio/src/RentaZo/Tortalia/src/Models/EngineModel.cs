/*
 * Engine settings as stored by the add-in, copied field by field from an API engine record by
 * FromJsonEngine. Uuid is the field later lookups use to find the engine again among the engines
 * the API returns.
 */
using Tortalia_JSONclasses;

namespace RentaZo.Tortalia.src.Models
{
    public class EngineModel
    {
        public int Id { get; set; }

        public string Uuid { get; set; }

        public int GroupId { get; set; }

        public string Name { get; set; }

        public string SourceLanguage { get; set; }

        public string TargetLanguage { get; set; }

        public static EngineModel FromJsonEngine(Engine engine)
        {
            var localizationEngine = new EngineModel
            {
                Id = engine.id,
                Uuid = engine.uuid,
                GroupId = engine.group_id,
                Name = engine.name,
                SourceLanguage = engine.source_language,
                TargetLanguage = engine.target_language
            };
            return localizationEngine;
        }
    }
}
