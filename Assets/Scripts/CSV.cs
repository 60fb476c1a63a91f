/*
 * Splits one CSV line on commas outside double-quoted sections; quotes stay in fields.
 */
using System.Text.RegularExpressions;

public class CSV
{
	public CSV()
	{
	}
	
	public static string[] LineToArray(string line)
	{		
		Regex CSVParser = new Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");
		return CSVParser.Split(line);	
	}		
}
