SELECT termid AS termId
FROM customer_defaults
WHERE customerid = @customerId
ORDER BY termid
