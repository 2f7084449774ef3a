/*
 * Database-first Entity Framework context for the settings database, built from the embedded
 * settingsDB model and exposing one DbSet per table.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Core.Objects;

namespace LorsaNex
{
    public partial class settingsDBEntities : DbContext
    {
        /// <summary>
        /// Builds the ObjectContext from the embedded csdl, ssdl and msl metadata with the SQL
        /// Server Compact 4.0 provider, then points its connection at the given file string.
        /// Passing true makes the DbContext dispose that ObjectContext along with itself.
        /// </summary>
        public settingsDBEntities(string connectionString)
           : base(new ObjectContext(@"metadata=res://*/settingsDB.csdl|
                                   res://*/settingsDB.ssdl|
                                   res://*/settingsDB.msl;
                          provider=System.Data.SqlServerCe.4.0;"), true)
        {
            base.Database.Connection.ConnectionString = connectionString;
        }
        /// <summary>
        /// Uses the connection string named settingsDBEntities from the application configuration.
        /// </summary>
        public settingsDBEntities()
            : base("name=settingsDBEntities")
        {
        }

        /// <summary>
        /// Throwing here stops Code First from building a model; the mapping must come from the
        /// metadata resources.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<dbVersion> dbVersion { get; set; }
        public virtual DbSet<xmlBySchemaCategory> xmlBySchemaCategory { get; set; }
        public virtual DbSet<TrialByDate> TrialByDate { get; set; }
        public virtual DbSet<Folders> Folders { get; set; }
        public virtual DbSet<specificFilesSelected> specificFilesSelected { get; set; }
        public virtual DbSet<DocumentPropertyChanges> DocumentPropertyChanges { get; set; }
        public virtual DbSet<ImagesToBeReplaced> ImagesToBeReplaced { get; set; }
        public virtual DbSet<parameters> parameters { get; set; }
        public virtual DbSet<Styles> Styles { get; set; }
        public virtual DbSet<FontColors> FontColors { get; set; }
        public virtual DbSet<HighLights> HighLights { get; set; }
        public virtual DbSet<localSettings> localSettings { get; set; }
    }
}
