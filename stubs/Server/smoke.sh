#!/usr/bin/env bash
# Stand-in of the backend server: smoke test. Usage: bash smoke.sh [http://127.0.0.1:5199]  (server must be running)
set -euo pipefail
BASE=${1:-http://127.0.0.1:5199}; U=$BASE/ObtabexApi.svc/ProcessJson; D=$BASE/delta/companies
E='{"nXML":{"Envelope":{"@SourceDomain":"x","@Timestamp":"x","@Version":"1"}'
post() { curl -sf -X POST "$U" -H 'Content-Type: application/json' ${TOK:+-H "Authorization: $TOK"} --data-binary "$1"; }
field() { python3 -c "import json,sys; d=json.load(sys.stdin); print(eval(sys.argv[1]))" "$1"; }
TOK=$(post "$E"',"Body":{"Cmd":{"@Type":"User","@Command":"Login","@UserName":"alice","@Password":"alice123","@CompanyMnemonic":""},"Users":null}}}' \
      | field "d['ResponseMessage']['Body']['User']['@Token']")
echo "login ok: $TOK"
REQ='{"companyId":"c0000000-0000-0000-0000-000000000001","lastSyncDateTime":"1899-12-31T23:50:00","pageSize":10000,"pageNumber":1,"invLocIds":"10000000-0000-0000-0000-000000000001"}'
qoh() { curl -sf -X POST "$D/deltainventory" -H "Authorization: $TOK" -d "$REQ" | field "[r['Quantity'] for r in d if r['ID'].endswith('0002')][0]"; }
before=$(qoh); echo "B-200 at MAIN before: $before"
post "$E"',"Body":{"Cmd":{"@Type":"Inventory","@Command":"Issue","@CompanyMnemonic":"ACME","@ResolveAlias":true},"Invs":{"Inv":[{"@LocMnemonic":"MAIN","@ItemID":"B-200","@Qty":"5"}]}}}}' | field "d['ResponseMessage']['Status']['@Text']"
after=$(qoh); echo "B-200 at MAIN after issuing 5: $after"
python3 -c "import sys; assert float(sys.argv[2]) == float(sys.argv[1]) - 5" "$before" "$after"
post "$E"',"Body":{"Cmd":{"@Type":"Inventory","@Command":"Issue","@CompanyMnemonic":"ACME"},"Invs":[{"@LocMnemonic":"MAIN","@ItemID":"NO-SUCH","@Qty":"1"}]}}}' \
  | field "d['ResponseMessage']['Error']['ErrorDetails']['ErrorDetail'][0]['@ErrorMsg']"
post "$E"',"Body":{"Cmd":{"@Type":"InvTxHistory","@Command":"Get","@LocMnemonic":"MAIN", "@CompanyMnemonic": "ACME", "@TxTypes": "Issue,Return", "@Start": "0", "@Limit": "10", }}}}' \
  | field "'history: ' + d['ResponseMessage']['Status']['@TotalRecords'] + ' transaction(s)'"
echo "smoke ok"
