/*
 * Looks up, authenticates, adds, updates and deactivates members through SQL Server stored
 * procedures. The two read methods run their procedure and copy columns from the result rows onto
 * a new model. The three write methods go through the shared ExecuteNonQuery helper, passing a
 * lambda that fills the command's parameters. AddDetails supplies the name, surname, email and
 * password used by both adding and updating. Each call opens and disposes its own connection.
 */
using OnlineCasinoData.Interfaces;
using OnlineCasinoModel;
using System;
using System.Data.SqlClient;
using System.Data;

namespace OnlineCasinoData
{
    public class MemberRepository : IMemberRepository
    {
        private static readonly ConnectionStringSettings settings = new ConnectionStringSettings();
        private readonly string connectionString = settings.GetConnectionString();

        /// <summary>
        /// Calls "GetUser" with the email and password and fills only Name, Surname and MemberId.
        /// With no matching row the model keeps its defaults, and with several rows the last one
        /// wins.
        /// </summary>
        public MemberModel GetRegisteredUser(string email, string password)
        {
            MemberModel member = new MemberModel();

            try
            {
                using(SqlConnection conn = new SqlConnection(connectionString))
                {
                    using(SqlCommand cmd = new SqlCommand("GetUser", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@Email", email);
                        cmd.Parameters.AddWithValue("@Password", password);

                        conn.Open();
                        cmd.ExecuteNonQuery();

                        SqlDataReader reader = cmd.ExecuteReader();

                        while(reader.Read())
                        {
                            member.Name = (string)reader["Name"];
                            member.Surname = (string)reader["Surname"];
                            member.MemberId = (int)reader["MemberId"];
                        }
                    }
                }
            }
             catch (Exception ex)
            {
                throw ex;
            }
            return member;
        }


        /// <summary>
        /// Calls "AuthenticateMember" and copies the login token and identity from the last row
        /// returned. With no row the view model comes back with default values rather than an
        /// exception. A DBNull in any column makes the casts throw InvalidCastException.
        /// </summary>
        public MemberViewModel Authentication(LoginModel loginModel)
        {
            MemberViewModel member = new MemberViewModel();

            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                    using (SqlCommand cmd = new SqlCommand("AuthenticateMember", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        cmd.Parameters.AddWithValue("@Email", loginModel.Email);
                        cmd.Parameters.AddWithValue("@Password", loginModel.Password);

                        conn.Open();
                        cmd.ExecuteNonQuery();

                        SqlDataReader reader = cmd.ExecuteReader();

                        while(reader.Read())
                        {
                            member.LoginToken = (string)reader["LoginToken"];
                            member.MemberId = (int)reader["MemberId"];
                            member.Name = (string)reader["Name"];
                            member.Surname = (string)reader["Surname"];
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }

            return member;
        }

        public bool AddMember(MemberModel memberModel)
        {
            // Returns true only when the procedure reports at least one affected row. A count of
            // -1, which SQL Server returns when row counts are suppressed, yields false.
            return ExecuteNonQuery("AddMember", parameters => AddDetails(parameters, memberModel)) > 0;
        }

        public void UpdateMember(MemberModel memberModel)
        {
            // @MemberId is added before the details, but the order does not matter because stored
            // procedure parameters bind by name. The affected-row count is discarded.
            ExecuteNonQuery("UpdateMember", parameters =>
            {
                parameters.AddWithValue("@MemberId", memberModel.MemberId);
                AddDetails(parameters, memberModel);
            });
        }

        public bool InactiveMember(MemberModel memberModel)
        { 
            return ExecuteNonQuery("InactiveMember", parameters => parameters.AddWithValue("@MemberId", memberModel.MemberId)) > 0;
        }

        private static void AddDetails(SqlParameterCollection parameters, MemberModel memberModel)
        {
            parameters.AddWithValue("@Name", memberModel.Name);
            parameters.AddWithValue("@Surname", memberModel.Surname);
            parameters.AddWithValue("@Email", memberModel.Email);
            parameters.AddWithValue("@Password", memberModel.Password);
        }

        /// <summary>
        /// Runs a procedure by name after the caller's delegate has filled its parameters, and
        /// returns the affected-row count. The using blocks dispose the command and connection even
        /// though the return happens inside them.
        /// </summary>
        private int ExecuteNonQuery(string procedureName, Action<SqlParameterCollection> addParameters)
        {
            try
            {
                using(SqlConnection conn = new SqlConnection(connectionString))
                {
                    using(SqlCommand cmd = new SqlCommand(procedureName, conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        addParameters(cmd.Parameters);

                        conn.Open();
                        return cmd.ExecuteNonQuery();
                    }
                }
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}
