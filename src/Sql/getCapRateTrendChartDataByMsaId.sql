-- Every sale in the metro, for the cap rate and the sales transaction charts.
SELECT p.id,
       EXTRACT(YEAR FROM to_date(s.saledatejulian::text, 'J'))::int AS year,
       s.goingincaprate AS capRate,
       p.streetaddress AS streetAddress,
       s.sale_price AS salePrice,
       s.price_per_unit_of_measure AS priceperunitofmeasure,
       s.unitofmeasure
FROM sale s
JOIN place p ON p.id = s.id
WHERE p.msaid = @msaId
ORDER BY s.saledatejulian
