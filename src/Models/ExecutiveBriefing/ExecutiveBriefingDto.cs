/*
 * Nested data shapes for an executive briefing. A story is a list of titled paragraphs, and the
 * vacancy and rent highlights are each a title with a bullet list. Publication, sector and metro
 * details sit beside them.
 */
using System.Collections.Generic;

namespace WeldeVik.Models.ExecutiveBriefing
{
    public class Section
    {
        public string Para { get; set; }

        public string Title { get; set; }
    }

    public class Story
    {
        /// <summary>
        /// Singular names hold whole lists here: Story.Section is every section, and Bullets.Bullet
        /// is every bullet.
        /// </summary>
        public IList<Section> Section { get; set; }
    }

    public class Bullets
    {
        public IList<string> Bullet { get; set; }
    }

    public class Vac
    {
        public Bullets Bullets { get; set; }

        public string Title { get; set; }
    }

    public class Rent
    {
        public Bullets Bullets { get; set; }

        public string Title { get; set; }
    }

    public class Highlights
    {
        public Vac Vac { get; set; }

        public Rent Rent { get; set; }
    }

    public class ExecutiveBriefingDto
    {
        public string Lastupdate { get; set; }

        public string Publicationfrequency { get; set; }

        public string Sector { get; set; }

        public Story Story { get; set; }

        public int Subid { get; set; }

        public string Msa { get; set; }

        public Highlights Highlights { get; set; }
    }
}
