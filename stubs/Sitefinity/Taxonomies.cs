// Stand-in for the host CMS (Telerik.Sitefinity): taxonomies and taxa, kept in memory; the
// recurrence rules of events; the designer toolbox. Written from the library's callers; not the
// real product.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Telerik.Sitefinity.Data;
using Telerik.Sitefinity.Model;
using Telerik.Sitefinity.Taxonomies.Model;

namespace Telerik.Sitefinity.Taxonomies.Model
{
    public interface ITaxonomy : IDataItem
    {
        string Name { get; set; }
        Lstring Title { get; set; }
    }

    public interface ITaxon : IDataItem
    {
        string Name { get; set; }
        Lstring Title { get; set; }
        Lstring UrlName { get; set; }
        Guid TaxonomyId { get; }
        ITaxonomy Taxonomy { get; set; }
    }

    public abstract class Taxonomy : ITaxonomy
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public Lstring Title { get; set; }
    }

    public class FlatTaxonomy : Taxonomy { }

    public class HierarchicalTaxonomy : Taxonomy { }

    public abstract class Taxon : ITaxon
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string Name { get; set; }
        public Lstring Title { get; set; }
        public Lstring UrlName { get; set; }
        public ITaxonomy Taxonomy { get; set; }
        public Guid TaxonomyId => Taxonomy?.Id ?? Guid.Empty;
    }

    public class FlatTaxon : Taxon { }

    public class HierarchicalTaxon : Taxon
    {
        public HierarchicalTaxon Parent { get; set; }
    }
}

namespace Telerik.Sitefinity.Taxonomies
{
    public class TaxonomyDataProvider : DataProviderBase
    {
    }

    public class TaxonomyManager : ManagerBase<TaxonomyDataProvider>
    {
        private TaxonomyManager(string providerName, string transactionName) : base(providerName, transactionName) { }

        public static TaxonomyManager GetManager() => new TaxonomyManager(null, null);
        public static TaxonomyManager GetManager(string providerName) => new TaxonomyManager(providerName, null);
        public static TaxonomyManager GetManager(string providerName, string transactionName) => new TaxonomyManager(providerName, transactionName);

        public IQueryable<T> GetTaxonomies<T>() where T : class, ITaxonomy => Work.Query<T>();

        public IQueryable<T> GetTaxa<T>() where T : class, ITaxon => Work.Query<T>();

        public ITaxonomy GetTaxonomy(Guid id) => GetTaxonomy<ITaxonomy>(id);

        public T GetTaxonomy<T>(Guid id) where T : class, ITaxonomy
        {
            var taxonomy = GetTaxonomies<T>().FirstOrDefault(x => x.Id == id);
            if (taxonomy == null) throw new ItemNotFoundException("No taxonomy with id " + id);
            return taxonomy;
        }

        public T CreateTaxonomy<T>() where T : class, ITaxonomy => CreateTaxonomy<T>(Guid.NewGuid());

        public T CreateTaxonomy<T>(Guid id) where T : class, ITaxonomy
        {
            var taxonomy = (T)Activator.CreateInstance(typeof(T));
            ((Taxonomy)(object)taxonomy).Id = id;
            return Work.Add(taxonomy);
        }

        public T CreateTaxon<T>() where T : class, ITaxon => CreateTaxon<T>(Guid.NewGuid());

        public T CreateTaxon<T>(Guid id) where T : class, ITaxon
        {
            var taxon = (T)Activator.CreateInstance(typeof(T));
            ((Taxon)(object)taxon).Id = id;
            return Work.Add(taxon);
        }

        /// <summary>Deletes the taxonomy with its taxa.</summary>
        public void Delete(ITaxonomy taxonomy)
        {
            foreach (var taxon in GetTaxa<ITaxon>().Where(x => x.TaxonomyId == taxonomy.Id).ToList()) Work.Delete(taxon);
            Work.Delete(taxonomy);
        }

        public void Delete(ITaxonomy taxonomy, CultureInfo language) => Delete(taxonomy);

        public void Delete(ITaxon taxon) => Work.Delete(taxon);

        public void Delete(ITaxon taxon, CultureInfo language) => Delete(taxon);
    }
}

namespace Telerik.Sitefinity.RecurrentRules
{
    public interface IRecurrenceDescriptor
    {
        DateTime StartDate { get; }
        TimeSpan Duration { get; }
        IEnumerable<DateTime> Occurrences { get; }
    }

    public class RecurrenceDescriptor : IRecurrenceDescriptor
    {
        public DateTime StartDate { get; set; }
        public TimeSpan Duration { get; set; }
        public IEnumerable<DateTime> Occurrences { get; set; }
    }

    /// <summary>
    /// Parses the iCalendar-style expression an event stores: DTSTART, DTEND and RRULE with FREQ
    /// (DAILY, WEEKLY, MONTHLY, YEARLY), INTERVAL, COUNT and UNTIL; false for what it cannot read.
    /// </summary>
    public class RecurrenceRuleBuilder
    {
        private const int MaxOccurrences = 1000;

        public bool TryParseRecurrenceExpression(string expression, out IRecurrenceDescriptor descriptor)
        {
            descriptor = null;
            if (string.IsNullOrWhiteSpace(expression)) return false;
            DateTime? start = null, end = null, until = null;
            string frequency = null;
            int interval = 1, count = 0;
            try
            {
                foreach (var rawLine in expression.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var line = rawLine.Trim();
                    var colon = line.IndexOf(':');
                    if (colon < 0) continue;
                    var name = line.Substring(0, colon).Split(';')[0].ToUpperInvariant();
                    var value = line.Substring(colon + 1).Trim();
                    if (name == "DTSTART") start = ParseDate(value);
                    else if (name == "DTEND") end = ParseDate(value);
                    else if (name == "RRULE")
                    {
                        // Rule parts other than these four, such as BYDAY or BYMONTHDAY, fall
                        // through the switch unread. A weekly rule set on Monday and Wednesday
                        // therefore gives only one date a week, counted from DTSTART, in this
                        // stub. Sitefinity's recurring events, by contrast, expand such day lists
                        // into the matching days.
                        foreach (var part in value.Split(';'))
                        {
                            var pair = part.Split('=');
                            if (pair.Length != 2) continue;
                            switch (pair[0].ToUpperInvariant())
                            {
                                case "FREQ": frequency = pair[1].ToUpperInvariant(); break;
                                case "INTERVAL": interval = int.Parse(pair[1], CultureInfo.InvariantCulture); break;
                                case "COUNT": count = int.Parse(pair[1], CultureInfo.InvariantCulture); break;
                                case "UNTIL": until = ParseDate(pair[1]); break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                return false;
            }
            if (start == null || start.Value == DateTime.MinValue || interval < 1) return false;
            if (frequency != null && !new[] { "DAILY", "WEEKLY", "MONTHLY", "YEARLY" }.Contains(frequency)) return false;
            var occurrences = new List<DateTime>();
            var current = start.Value;
            for (int i = 0; occurrences.Count < MaxOccurrences; i++)
            {
                if (count > 0 && occurrences.Count >= count) break;
                if (until != null && current > until.Value) break;
                if (count == 0 && until == null && i > 0 && frequency == null) break;
                occurrences.Add(current);
                if (frequency == null) break;
                current = Next(start.Value, frequency, interval * (i + 1));
            }
            descriptor = new RecurrenceDescriptor
            {
                StartDate = start.Value,
                Duration = end == null ? TimeSpan.Zero : end.Value - start.Value,
                Occurrences = occurrences
            };
            return true;
        }

        private static DateTime Next(DateTime start, string frequency, int steps)
        {
            switch (frequency)
            {
                case "DAILY": return start.AddDays(steps);
                case "WEEKLY": return start.AddDays(7 * steps);
                case "MONTHLY": return start.AddMonths(steps);
                case "YEARLY": return start.AddYears(steps);
                default: throw new FormatException("Unknown frequency " + frequency);
            }
        }

        private static DateTime ParseDate(string value)
        {
            var utc = value.EndsWith("Z");
            var formats = new[] { "yyyyMMdd'T'HHmmss'Z'", "yyyyMMdd'T'HHmmss", "yyyyMMdd" };
            var date = DateTime.ParseExact(value, formats, CultureInfo.InvariantCulture, utc ? DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal : DateTimeStyles.None);
            return utc ? DateTime.SpecifyKind(date, DateTimeKind.Utc) : date;
        }
    }
}

namespace Telerik.Sitefinity.DesignerToolbox
{
    public interface IToolboxFilterContext
    {
    }

    public interface IToolboxSection
    {
        string Name { get; }
        ISet<string> Tags { get; }
    }

    public interface IToolboxItem
    {
        string Name { get; }
        ISet<string> Tags { get; }
    }

    public interface IToolboxFilter
    {
        bool IsSectionVisible(IToolboxSection section, IToolboxFilterContext context);
        bool IsToolVisible(IToolboxItem tool);
    }
}
