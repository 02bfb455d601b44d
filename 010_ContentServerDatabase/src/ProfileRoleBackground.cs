using System.Collections.Generic;
// ReSharper disable ArrangeMemberAccessModifier

namespace Content.Server.Database
{
    /// <summary>
    /// One row per role chosen on a profile, holding that role's background picks, added skills and
    /// spare skill point credit.
    /// </summary>
    public class ProfileRoleBackground
    {
        // Where the profile these roles will be added to connects, don't change
        public int Id { get; set; }
        /// <summary>
        /// Foreign key to the owning Profile, paired with the navigation below.
        /// </summary>
        public int ProfileId { get; set; }
        public Profile Profile { get; set; } = null!;

        // Role is the name of the role (Captain, Chaplain, Paramedic, ect.)
        public string RoleName { get; set; } = string.Empty;

        // The baby background
        public string? SelectedBabyBackground { get; set; }

        // The adult background (were they a doctor in University or a lawyer)
        public string? SelectedAdultBackground { get; set; }

        // The general background (were they a native of Zaryra)
        public string? SelectedGeneralBackground { get; set; }

        /// <summary>
        /// Starts as an empty list, so a role with no basic skills never holds null.
        /// </summary>
        public List<ProfileBasicSkill> AddedBasicSkills { get; set; } = new();

        /// <summary>
        /// Same as basic skills, an empty list when none were taken.
        /// </summary>
        public List<ProfileEasySkill> AddedEasySkills { get; set; } = new();

        // Extra skillpoints put into this role from using spare skill points
        public int SkillpointCredit { get; set; } = 0;
    }
}
