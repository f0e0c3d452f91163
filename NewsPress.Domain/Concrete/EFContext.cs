/*
 * Maps the domain entities to database tables and seeds a fresh database each time the model
 * changes, since the initializer drops and recreates it. Seeding adds a unique index on user names
 * and one admin account in three of the four roles.
 */
using NewsPress.Domain.Entity;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace NewsPress.Domain.Concrete
{
    #region Context

    using System.Data.Entity;

    public class NewsContext : DbContext
    {
        #region Tables

        public DbSet<News> News { get; set; }
        public DbSet<Comment> Comments { get; set; }
        public DbSet<Category> Category { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<UserProfile> UsersProfile { get; set; }
        public DbSet<UserRole> Roles { get; set; }

        #endregion

        #region OnCreating

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // News text gets the largest column size, while titles stop at 300 characters.
            modelBuilder.Entity<News>().Property(p => p.NewsText).IsMaxLength();
            modelBuilder.Entity<News>().Property(m => m.Title).HasMaxLength(300);
        }

        #endregion
    }

    #endregion

    #region DropCreateDataBase

    public class DropCreateDatabaseTables : DropCreateDatabaseIfModelChanges<NewsContext>
    {

        protected override void Seed(NewsContext context)
        {
            // Username has no uniqueness rule in the model, so raw SQL adds the index, and an
            // insert with a duplicate name then fails.
            context.Database.ExecuteSqlCommand("CREATE UNIQUE INDEX IX_Users_Username ON Users (Username)");

            var user = new User { Username = "admin", Password = AccountRepository.getPasswordHash(ConfigurationManager.AppSettings["AdminPassword"]), Status = true, UserProfile = new UserProfile { FirstName = "admin", LastName = "admin", LastVisit = DateTime.Now } };
            var roles = new List<UserRole>
                {
                    new UserRole {RoleName = "Admin", Users = new List<User> {user} },
                    new UserRole {RoleName = "User", Users = new List<User> {user} },
                    new UserRole {RoleName = "Writer", Users = new List<User> {user} },
                    new UserRole {RoleName = "Block"}
                };

            // The admin user and its profile are inserted in this one save because the roles'
            // Users collections reach them.
            roles.ForEach(a => context.Roles.Add(a));
            context.SaveChanges();
        }
    }

    #endregion
}
