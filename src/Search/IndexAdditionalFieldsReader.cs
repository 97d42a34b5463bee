/*
 * Reads the list of extra index fields configured for a publishing point. The pipe's point is
 * searched for its first outbound pipe setting, whose additional data may hold a JSON array under
 * the SearchIndexAdditionalFields key; that array is decoded through the injected JSON provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalrivel.Sitefinity.Utils.Objects.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.Interfaces;
using Zalrivel.Sitefinity.Utils.Search.SpecialFields;
using Telerik.Sitefinity.Publishing;

namespace Zalrivel.Sitefinity.Utils.Search
{
    public class IndexAdditionalFieldsReader : IIndexAdditionalFieldsReader
    {
        private readonly IJsonProvider _jsonProvider;

        public IndexAdditionalFieldsReader(IJsonProvider jsonProvider)
        {
            this._jsonProvider = jsonProvider;
        }

        public IList<SpecialField> ReadFromPipe(IPipe pipe)
        {
            if (pipe == null)
            {
                throw new ArgumentNullException("pipe");
            }

            if (pipe.PipeSettings.PublishingPoint.PipeSettings.FirstOrDefault(x => !x.IsInbound).AdditionalData.TryGetValue("SearchIndexAdditionalFields", out var searchIndexAdditionalFields))
            {
                if (!string.IsNullOrWhiteSpace(searchIndexAdditionalFields))
                {
                    return this._jsonProvider.Decode<IList<SpecialField>>(searchIndexAdditionalFields);
                }
            }
            // Reached when the key is absent or its value is blank, so callers always get a list
            // to iterate.
            return new List<SpecialField>();
        }
    }
}
