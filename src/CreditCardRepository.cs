/*
 * Reads and changes members' credit card records through SQL Server stored procedures. Every
 * method opens its own connection from the configured connection string and runs one procedure by
 * name, with values bound as named parameters. The connection is closed when the method's using
 * block ends. The read methods copy each result row, column by column, onto a CreditCardModel, and
 * the money method reads back the new total. The calls share no state except the connection
 * string, so they can be made in any order.
 */
using OnlineCasinoData.Interfaces;
using OnlineCasinoModel;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace OnlineCasinoData
{
    public class CreditCardRepository : ICreditCardRepository
    {
        /// <summary>
        /// Shared by all instances. The instance field below asks it for the connection string each
        /// time a repository is constructed, so a missing "Test_Game" entry makes construction
        /// itself throw.
        /// </summary>
        private static readonly ConnectionStringSettings settings = new ConnectionStringSettings();
        private readonly string connectionString = settings.GetConnectionString();

        /// <summary>
        /// Returns one model per row of the "GetCreditCards" result for the member, in the order
        /// the procedure returns them. With no rows the list is empty, never null.
        /// </summary>
        public List<CreditCardModel> GetCreditCards(int memberId)
        {
            CreditCardModel creditCardModel = new CreditCardModel();
            List<CreditCardModel> creditCardModelList = new List<CreditCardModel>();

            try
            {
                using(SqlConnection conn = new SqlConnection(connectionString))
                {
                    using(SqlCommand cmd = new SqlCommand("GetCreditCards", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@MemberId", memberId);


                        conn.Open();
                        cmd.ExecuteNonQuery();

                        SqlDataReader reader = cmd.ExecuteReader();

                        while(reader.Read())
                        {
                            // A new instance is needed for each row. Reusing one object would fill
                            // the list with references to the same card, all holding the last
                            // row's values.
                            creditCardModel = new CreditCardModel();
                            // Direct casts need each column to be non-null and of the exact
                            // matching type, for example tinyint for ExpirationMonth. A DBNull or
                            // any other type throws InvalidCastException.
                            creditCardModel.MemberId = (int)reader["MemberId"];
                            creditCardModel.CardType = (string)reader["CardType"];
                            creditCardModel.CardNumber = (string)reader["CardNumber"];
                            creditCardModel.ExpirationMonth = (byte)reader["ExpirationMonth"];
                            // Convert accepts any numeric column type, so an int column holding
                            // 2027 becomes the short 2027. A value outside -32768..32767 throws
                            // OverflowException.
                            creditCardModel.ExpirationYear = Convert.ToInt16(reader["ExpirationYear"]);
                            creditCardModel.DateCreated = (DateTime)reader["DateCreated"];
                            creditCardModel.ModifiedDate = (DateTime)reader["ModifiedDate"];
                            creditCardModel.TotalAmount = (decimal)reader["TotalAmount"];

                            creditCardModelList.Add(creditCardModel);
                        }
                        conn.Close();
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
            return creditCardModelList;
        }

        /// <summary>
        /// Runs the same "GetCreditCards" procedure as the list method but copies every row onto
        /// one model, so the last row read wins. With no rows the caller gets a model whose
        /// properties keep their defaults.
        /// </summary>
        public CreditCardModel GetCreditCard(int memberId)
        {

            CreditCardModel credit = new CreditCardModel();

            try
            {
                using(SqlConnection conn = new SqlConnection(connectionString))
                {
                    using(SqlCommand cmd = new SqlCommand("GetCreditCards", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@MemberId", memberId);


                        conn.Open();
                        cmd.ExecuteNonQuery();

                        SqlDataReader reader = cmd.ExecuteReader();

                        while(reader.Read())
                        {
                            credit.MemberId = (int)reader["MemberId"];
                            credit.CardType = (string)reader["CardType"];
                            credit.CardNumber = (string)reader["CardNumber"];
                            credit.ExpirationMonth = (byte)reader["ExpirationMonth"];
                            credit.ExpirationYear = Convert.ToInt16(reader["ExpirationYear"]);
                            credit.DateCreated = (DateTime)reader["DateCreated"];
                            credit.ModifiedDate = (DateTime)reader["ModifiedDate"];
                            credit.TotalAmount = (decimal)reader["TotalAmount"];
                        }
                        conn.Close();
                    }
                }
            }
            catch(Exception ex) 
            {
                throw ex;
            }
            
            return credit;
        }

        /// <summary>
        /// Sends every model property as a named parameter. AddWithValue infers each parameter's
        /// SQL type from the property's runtime value.
        /// </summary>
        public void CreateCreditCard(CreditCardModel creditCardModel)
        {
            try
            {
                using(SqlConnection conn = new SqlConnection(connectionString))
                {
                    using(SqlCommand cmd = new SqlCommand("CreateCreditCard", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@MemberId", creditCardModel.MemberId);
                        cmd.Parameters.AddWithValue("@CardType", creditCardModel.CardType);
                        cmd.Parameters.AddWithValue("@CardNumber", creditCardModel.CardNumber);
                        cmd.Parameters.AddWithValue("@ExpirationMonth", creditCardModel.ExpirationMonth);
                        cmd.Parameters.AddWithValue("@ExpirationYear", creditCardModel.ExpirationYear);
                        cmd.Parameters.AddWithValue("@DateCreated", creditCardModel.DateCreated);
                        cmd.Parameters.AddWithValue("@ModifiedDate", creditCardModel.ModifiedDate);
                        cmd.Parameters.AddWithValue("@TotalAmount", creditCardModel.TotalAmount);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Passes the member id and amount to the "UpdateTotalAmount" procedure and returns
        /// nothing, so the caller cannot tell from here whether any row matched.
        /// </summary>
        public void UpdateTotalAmount(int memberId, decimal totalAmount)
        {
            try
            {
                using(SqlConnection conn = new SqlConnection(connectionString))
                {
                    using(SqlCommand cmd = new SqlCommand("UpdateTotalAmount", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@MemberId", memberId);
                        cmd.Parameters.AddWithValue("@TotalAmount", totalAmount);

                        conn.Open();
                        cmd.ExecuteNonQuery();
                        conn.Close();
                    }
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Sends the bet and profit to "UpdateMemberMoney" and returns the TotalAmount column of
        /// the last row the procedure yields. If it yields no rows, the result is 0.
        /// </summary>
        public  decimal UpdateMemberMoney(int memberId, decimal bet, decimal profit)
        {
            decimal totalAmount = default(decimal);

            try
            {
                using(SqlConnection conn = new SqlConnection(connectionString))
                {
                    using(SqlCommand cmd = new SqlCommand("UpdateMemberMoney", conn))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddWithValue("@MemberId", memberId);
                        cmd.Parameters.AddWithValue("@Bet", bet);
                        cmd.Parameters.AddWithValue("@Profit", profit);

                        conn.Open();

                        SqlDataReader reader = cmd.ExecuteReader();

                        while(reader.Read())
                        {
                            totalAmount = (decimal)reader["TotalAmount"];
                        }
                        
                    }
                }
            }
            catch(Exception)
            {
                // Rethrows the same exception with its original stack trace.
                throw;
            }

            return totalAmount;
        }


    }
}
