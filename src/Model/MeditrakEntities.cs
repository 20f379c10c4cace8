/*
 * Gives Entity Framework access to the database through a context bound to the MeditrakEntities
 * connection string. It maps no entities; every member is a thin wrapper around one
 * stored-procedure function import, called through ObjectContext.ExecuteFunction. A null argument
 * becomes an ObjectParameter that carries only a type, so the procedure receives a database NULL.
 * Wrappers with no result type return the int from ExecuteFunction. The others return an
 * ObjectResult that streams rows mapped onto the matching result classes. Each call must be
 * enumerated while its context is undisposed.
 */
namespace Trakker.Model
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    
    public class MeditrakEntities : DbContext
    {
        /// <summary>
        /// "name=" makes Entity Framework look up a connection string with this name in
        /// configuration, and fail if it is missing.
        /// </summary>
        public MeditrakEntities()
            : base("name=MeditrakEntities") { }

        /// <summary>
        /// Throwing here stops Code First model building, so the model must come from the
        /// database-first mapping metadata named in the connection string.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder) { throw new UnintentionalCodeFirstException(); }

        /// <summary>
        /// For example, CreateReferenceMed(null) sends a string-typed parameter with no value,
        /// which reaches the procedure as NULL.
        /// </summary>
        public virtual int CreateReferenceMed(string medName) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("CreateReferenceMed", medName != null ? new ObjectParameter("medName", medName) : new ObjectParameter("medName", typeof(string)));

        /// <summary>
        /// Parameter names passed as strings must match the function import's parameter names
        /// exactly, including spelling such as "stardDate".
        /// </summary>
        public virtual int CreateUserMed(int? userId, string name, string notes, DateTime? stardDate, DateTime? endDate) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("CreateUserMed", userId.HasValue ? new ObjectParameter("userId", userId) : new ObjectParameter("userId", typeof(int)), name != null ? new ObjectParameter("name", name) : new ObjectParameter("name", typeof(string)), notes != null ? new ObjectParameter("notes", notes) : new ObjectParameter("notes", typeof(string)), stardDate.HasValue ? new ObjectParameter("stardDate", stardDate) : new ObjectParameter("stardDate", typeof(DateTime)), endDate.HasValue ? new ObjectParameter("endDate", endDate) : new ObjectParameter("endDate", typeof(DateTime)));

        public virtual int DeleteUserMed(int? userId, int? medId) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("DeleteUserMed", userId.HasValue ? new ObjectParameter("userId", userId) : new ObjectParameter("userId", typeof(int)), medId.HasValue ? new ObjectParameter("medId", medId) : new ObjectParameter("medId", typeof(int)));

        /// <summary>
        /// The returned ObjectResult&lt;string&gt; can be enumerated only once and needs the
        /// context to stay open while it is read.
        /// </summary>
        public virtual ObjectResult<string> ReadReferenceMeds(string basicSearchTerm) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<string>("ReadReferenceMeds", basicSearchTerm != null ? new ObjectParameter("basicSearchTerm", basicSearchTerm) : new ObjectParameter("basicSearchTerm", typeof(string)));

        /// <summary>
        /// The med-id parameter here is named "MedId", unlike "medId" in the other wrappers; each
        /// name must match its own function import.
        /// </summary>
        public virtual ObjectResult<ReadUserMed_Result> ReadUserMed(int? userId, int? medId) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<ReadUserMed_Result>("ReadUserMed", userId.HasValue ? new ObjectParameter("userId", userId) : new ObjectParameter("userId", typeof(int)), medId.HasValue ? new ObjectParameter("MedId", medId) : new ObjectParameter("MedId", typeof(int)));

        /// <summary>
        /// Rows are materialized into ReadUserMedsFuture_Result by matching column names to
        /// property names.
        /// </summary>
        public virtual ObjectResult<ReadUserMedsFuture_Result> ReadUserMedsFuture(int? userId, DateTime? presentDay) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<ReadUserMedsFuture_Result>("ReadUserMedsFuture", userId.HasValue ? new ObjectParameter("userId", userId) : new ObjectParameter("userId", typeof(int)), presentDay.HasValue ? new ObjectParameter("presentDay", presentDay) : new ObjectParameter("presentDay", typeof(DateTime)));

        public virtual ObjectResult<ReadUserMedsPast_Result> ReadUserMedsPast(int? userId, DateTime? presentDay) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<ReadUserMedsPast_Result>("ReadUserMedsPast", userId.HasValue ? new ObjectParameter("userId", userId) : new ObjectParameter("userId", typeof(int)), presentDay.HasValue ? new ObjectParameter("presentDay", presentDay) : new ObjectParameter("presentDay", typeof(DateTime)));

        public virtual ObjectResult<ReadUserMedsPresent_Result> ReadUserMedsPresent(int? userId, DateTime? presentDay) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<ReadUserMedsPresent_Result>("ReadUserMedsPresent", userId.HasValue ? new ObjectParameter("userId", userId) : new ObjectParameter("userId", typeof(int)), presentDay.HasValue ? new ObjectParameter("presentDay", presentDay) : new ObjectParameter("presentDay", typeof(DateTime)));

        /// <summary>
        /// Passes all six values, so a null for any optional field is sent as NULL instead of being
        /// left out.
        /// </summary>
        public virtual int UpdateUserMed(int? userId, int? medId, string name, string notes, DateTime? stardDate, DateTime? endDate) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("UpdateUserMed", userId.HasValue ? new ObjectParameter("userId", userId) : new ObjectParameter("userId", typeof(int)), medId.HasValue ? new ObjectParameter("medId", medId) : new ObjectParameter("medId", typeof(int)), name != null ? new ObjectParameter("name", name) : new ObjectParameter("name", typeof(string)), notes != null ? new ObjectParameter("notes", notes) : new ObjectParameter("notes", typeof(string)), stardDate.HasValue ? new ObjectParameter("stardDate", stardDate) : new ObjectParameter("stardDate", typeof(DateTime)), endDate.HasValue ? new ObjectParameter("endDate", endDate) : new ObjectParameter("endDate", typeof(DateTime)));

        /// <summary>
        /// Sends only the user, the med id and the new end date; a null endDate is sent as NULL.
        /// </summary>
        public virtual int UpdateUserMedEndDate(int? userId, int? medId, DateTime? endDate) => ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction("UpdateUserMedEndDate", userId.HasValue ? new ObjectParameter("userId", userId) : new ObjectParameter("userId", typeof(int)), medId.HasValue ? new ObjectParameter("medId", medId) : new ObjectParameter("medId", typeof(int)), endDate.HasValue ? new ObjectParameter("endDate", endDate) : new ObjectParameter("endDate", typeof(DateTime)));
    }
}
